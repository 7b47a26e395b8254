using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    /// <summary>
    /// Combines both eyes' gaze points, favouring the steadier eye by its running variance.
    /// </summary>
    public class GazeVarianceFilter
    {
        private readonly GazeVarianceCalculation _varianceFilterLeft = new GazeVarianceCalculation();
        private readonly GazeVarianceCalculation _varianceFilterRight = new GazeVarianceCalculation();

        public void ClearVarianceData()
        {
            _varianceFilterLeft.Clear();
            _varianceFilterRight.Clear();
        }

        /// <summary>
        /// Get the averaged gaze point based on the weighted gaze points of left and right eyes
        /// Both eyes are weighted based on their respective gaze variance
        /// </summary>
        public Point Filter(Point screenLeftEye, Point screenRightEye)
        {
            // Each call adds the sample to that eye's history, so calls must follow the sample
            // order.
            double varianceLeft = _varianceFilterLeft.CalculateVariance(screenLeftEye);
            double varianceRight = _varianceFilterRight.CalculateVariance(screenRightEye);

            // Each eye is weighted by the other's variance. Example: left variance 1 and right
            // variance 3 give 0.75 left plus 0.25 right; if both are zero the eyes are weighted equally.
            if (varianceLeft + varianceRight == 0)
            {
                varianceLeft = 1;
                varianceRight = 1;
            }
            double xScreenNormalized = (varianceRight * screenLeftEye.X + varianceLeft * screenRightEye.X) / (varianceLeft + varianceRight);
            double yScreenNormalized = (varianceRight * screenLeftEye.Y + varianceLeft * screenRightEye.Y) / (varianceLeft + varianceRight);

            return new Point(xScreenNormalized, yScreenNormalized);
        }
    }
}
