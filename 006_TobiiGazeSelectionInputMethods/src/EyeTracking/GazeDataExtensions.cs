using System;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.EyeTracking;

namespace Tobii.GazeSelection.InputMethods.EyeTracking
{
    using System.Windows;

    public static class GazeDataExtensions
    {
        /// <summary>
        /// Returns true if gaze point is valid.
        /// </summary>
        /// <returns>True if gaze point is valid.</returns>
        public static bool IsValidGazePoint(this GazeDataChangedEventArgs e)
        {
            // One eye is enough; X and Y must both be numbers.
            return (e.FoundLeftEye || e.FoundRightEye) &&
                    !double.IsNaN(e.GazePointData.X) && !double.IsNaN(e.GazePointData.Y);
        }

        /// <summary>
        /// Calculates on screen coordinate from gaze data.
        /// </summary>
        /// <param name="e">The gaze data.</param>
        /// <param name="displayAreaProvider">Carrier of the active screen size.</param>
        /// <param name="plane">
        /// Size of plane on which the gaze data shall be projected.
        /// This is most commonly the screen area, but may also be other areas for example an image that is used for
        /// GazeSelection.
        /// </param>
        /// <returns>Gaze point as a Point object.</returns>
        public static Point ProjectAtPlane(
            this GazeDataChangedEventArgs e, IDisplayAreaProvider displayAreaProvider, Size plane)
        {
            // EyeX data arrives in client pixels and is normalized first; other data is already in
            // the 0 to 1 range.
            Point gazePosition = e.UseEyeX
                                     ? ConvertGazePointToNormalizedData(e.GazePointData, displayAreaProvider)
                                     : e.GazePointData;
            // For example DiuLeft 100, width 1920 and X 0.5 give 100 + 960 = 1060. Values outside
            // 0 to 1 land off the plane.
            double xPosition = Math.Round(displayAreaProvider.DiuLeft + plane.Width * gazePosition.X);
            double yPosition = Math.Round(displayAreaProvider.DiuTop + plane.Height * gazePosition.Y);
            return new Point(xPosition, yPosition);
        }

        /// <summary>
        /// Convert a gaze point in client pixel coordinate to normalized coordinates.
        /// </summary>
        /// <param name="gazePoint">The gaze point in client pixels.</param>
        /// <returns>The normalized gaze point.</returns>
        /// <param name="displayAreaProvider">Carrier of the active screen size.</param>
        public static Point ConvertGazePointToNormalizedData(Point gazePoint, IDisplayAreaProvider displayAreaProvider)
        {
            Point localCoordinates = displayAreaProvider.GetLocalCoordinatesPixelPoint(gazePoint);
            // For example a local X of 960 on a PixelWidth of 1920 gives 0.5; a zero width yields
            // infinity or NaN.
            double xCoord = localCoordinates.X / displayAreaProvider.PixelWidth;
            double yCoord = localCoordinates.Y / displayAreaProvider.PixelHeight;
            return new Point(xCoord, yCoord);
        }
    }
}
