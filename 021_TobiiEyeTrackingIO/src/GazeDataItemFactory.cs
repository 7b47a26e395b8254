/*
 * Turns a received gaze DataTree into a GazeDataItem by converting its root node to an XdsRow
 * through the converter registry that Library.Init populates.
 */
using Tobii.EyeTracking.IO.Xds;
using Tobii.EyeTracking.IO.Xds.Types;

namespace Tobii.EyeTracking.IO
{
    internal static class GazeDataItemFactory
    {
        public static GazeDataItem Create(DataTree xdsGazeData)
        {
            XdsRow row = XdsTypeConverterRegistry.Instance.ConvertNodeTo<XdsRow>(xdsGazeData.RootNode);
            return new GazeDataItem(row);
        }
    }
}
