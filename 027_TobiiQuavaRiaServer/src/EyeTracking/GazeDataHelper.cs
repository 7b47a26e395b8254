using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    /// <summary>
    /// Helper methods for gaze data calculations.
    /// </summary>
    public static class GazeDataHelper
    {
        /// <summary>
        /// Shared by all callers, so variance history spans every gaze sample until
        /// ClearVarianceFilter is called.
        /// </summary>
        private static readonly GazeVarianceFilter _gazeVarianceFilter = new GazeVarianceFilter();

        /// <summary>
        /// Clears the variance filter for left and right eye. This should
        /// be performed when we no longer track for instance when we enter/leave calibration.
        /// </summary>
        public static void ClearVarianceFilter()
        {
            _gazeVarianceFilter.ClearVarianceData();
        }

        /// <summary>
        /// Calculates the tracked eye based on validity and active eye.
        /// </summary>
        /// <param name="validityLeftEye">Validity of left eye.</param>
        /// <param name="validityRightEye">Validity of right eye.</param>
        /// <param name="activeEye">Active Eye in settings.</param>
        /// <returns>Tracked eye</returns>
        public static Eye CalculateTrackedEye(EyeValidity validityLeftEye, EyeValidity validityRightEye, Eye activeEye)
        {
            // Only the left validity is checked for the unknown-which case; then no eye can be
            // chosen.
            if (IsOneEyed(validityLeftEye))
            {
                return Eye.none;
            }

            switch (activeEye)
            {
                // With left preferred and both valid, Eye.left is returned; with only left valid,
                // leftForced; with only right valid, the result falls back to right.
                case Eye.left:
                    if (IsValid(validityLeftEye))
                    {
                        return IsValid(validityRightEye) ? Eye.left : Eye.leftForced;
                    }
                    if (IsValid(validityRightEye))
                    {
                        return Eye.right;
                    }
                    break;
                // A forced left eye never falls back to the right eye.
                case Eye.leftForced:
                    if (IsValid(validityLeftEye))
                    {
                        return Eye.leftForced;
                    }
                    break;
                // With right active there is no fallback to the left eye.
                case Eye.right:
                    if (IsValid(validityRightEye))
                    {
                        return Eye.right;
                    }
                    break;
                // Any other active eye, including none, throws rather than returning a value.
                default:
                    throw new NotSupportedException(String.Format("Unsupported eye configuration, validity left eye: {0}, validity right eye: {1}, active eye: {2}.", validityLeftEye, validityRightEye, activeEye));
            }

            // Reached when the active eye's required validity fails.
            return Eye.noneValid;
        }

        /// <summary>
        /// Calculates the screen gaze point based on left/right relative gaze and tracked eye.
        /// </summary>
        /// <param name="screenLeftEye">Gaze position for left eye on screen.</param>
        /// <param name="screenRightEye">Gaze position for right eye on screen.</param>
        /// <param name="trackedEye">Tracked eye i.e. whether left/right/none/nonvalid eye information available.</param>
        /// <returns>Screen gaze point, calculated based on tracked eye information.</returns>
        public static Point CalculateScreenGazePoint(Point screenLeftEye, Point screenRightEye, Eye trackedEye)
        {
            // left, none and noneValid all fall to the average, so a single valid eye only gets
            // its own point for right and leftForced.
            switch (trackedEye)
            {
                case Eye.right:
                    return screenRightEye;
                case Eye.leftForced:
                    return screenLeftEye;
                default:
                    return AverageLeftRightEye(screenLeftEye, screenRightEye);
            }
        }

        /// <summary>
        /// Only Eye.left, where both eyes are valid, feeds the variance filter; every other tracked
        /// eye takes the plain path.
        /// </summary>
        public static Point CalculateLeftRightWeightedScreenGazePoint( Point screenLeftEye, Point screenRightEye, Eye trackedEye, IErrorReportingService errorReportingService)
        {
            if (trackedEye == Eye.left)
            {
                return _gazeVarianceFilter.Filter(screenLeftEye, screenRightEye);
            }
            else
            {
                return CalculateScreenGazePoint(screenLeftEye, screenRightEye, trackedEye);
            }
        }

        /// <summary>
        /// Average of gaze point between two eye
        /// </summary>
        /// <param name="screenLeftEye">Screen gaze point per left eye</param>
        /// <param name="screenRightEye">Screen gaze point per right eye.</param>
        /// <returns>Screen gaze point</returns>
        public static Point AverageLeftRightEye(Point screenLeftEye, Point screenRightEye)
        {
            // Example: left (0.2, 0.4) and right (0.4, 0.6) give (0.3, 0.5).
            return new Point(0.5 * (screenLeftEye.X + screenRightEye.X), 0.5 * (screenLeftEye.Y + screenRightEye.Y));
        }

        private static Boolean IsOneEyed(EyeValidity eyeValidity)
        {
            return (eyeValidity == EyeValidity.oneEyeTrackedUnknownWhich);
        }

        /// <summary>
        /// Relies on enum order: every validity up to and including the unknown-which value counts
        /// as valid.
        /// </summary>
        private static Boolean IsValid(EyeValidity eyeValidity)
        {
            return (eyeValidity <= EyeValidity.oneEyeTrackedUnknownWhich);
        }
    }
}
