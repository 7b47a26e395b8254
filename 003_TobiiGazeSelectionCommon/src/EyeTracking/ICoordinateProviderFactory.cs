/*
 * Builds an ICoordinateProvider from a gaze data source plus the plane and area providers that
 * describe the screen's physical and on-screen geometry.
 */
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Selection;

namespace Tobii.GazeSelection.Common.EyeTracking
{
    public interface ICoordinateProviderFactory
    {
        ICoordinateProvider CreateCoordinateProvider(
            IGazeDataProvider gazeDataProvider,
            IDisplayPlaneProvider planeProvider,
            IDisplayAreaProvider areaProvider);
    }
}
