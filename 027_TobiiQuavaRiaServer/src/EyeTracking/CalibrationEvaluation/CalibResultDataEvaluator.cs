namespace Tobii.QuavaRia.Server.EyeTracking.CalibrationEvaluation
{
    using System.Collections.Generic;
    using System.Windows;

    using Tobii.EyeTracking.Utilities;
    using Tobii.QuavaRia.Common;
    using Tobii.QuavaRia.Common.Data;

    /// <summary>
    /// Picks an evaluation strategy from the eye tracker model and returns its two-bit grade.
    /// </summary>
    public static class CalibResultDataEvaluator
    {
        /// <summary>
        /// Grades the calibration based on the calibration result data
        /// </summary>
        /// <param name="dataLeftEye">Contains for each calibration point the data collected for the left eye.</param>
        /// <param name="dataRightEye">Contains for each calibration point the data collected for the right eye.</param>
        /// <param name="calibPlane">The plane where the calibration was performed in eyetracker specific camera coordinates. Not to be confused with object coordinates.</param>
        /// <param name="eyeTrackerInfo">eye tracker info</param>
        /// <param name="errorReportingService">error repoting service</param>
        /// <returns>
        /// A two bit integer rating of the calibration based on the error vectors.
        /// Bit 0 = 1 good calibration;  Bit 0 = 0 bad or moderate calibration
        /// Bit 1 = 1 poor calibration;  Bit 1 = 0 good or moderate calibration
        /// </returns>
        public static int Grade(
            IDictionary<Point2D, IList<Point2D>> dataLeftEye,
            IDictionary<Point2D, IList<Point2D>> dataRightEye,
            CalibPlane calibPlane,
            EyeTrackerInfo eyeTrackerInfo,
            IErrorReportingService errorReportingService)
        {
            // Error limits for the default multi-vector strategy; the systems matched below use
            // limits about half again as large.
            const double mediumErrorLimit = 12;
            const double badErrorLimit = 24;

            ICalibrationEvaluationStrategy calibrationEvaluationStrategy;
            // The first matching model check wins, so a tracker matching more than one check gets
            // the single error vector strategy.
            if (EyeTrackerInfoHelper.IsIntegratedSystem4(eyeTrackerInfo))
            {
                calibrationEvaluationStrategy = new SingleErrorVectorCalibrationEvaluationStrategy(dataLeftEye, dataRightEye, calibPlane, errorReportingService);
            }
            else if (EyeTrackerInfoHelper.IsIntegratedSystem2(eyeTrackerInfo) || EyeTrackerInfoHelper.IsIntegratedSystem3(eyeTrackerInfo))
            {
                // INT3 devices corners is sometimes very bad. Allow for larger errors to not give false bad calib results.
                const double mediumErrorLimitInt3 = 17.5;
                // Both limits are 1.46 times the defaults (12 to 17.5, 24 to 35), so a point must
                // miss by more before the grade drops.
                const double badErrorLimitInt3 = 35;
                calibrationEvaluationStrategy = new MultipleErrorVectorCalibrationEvaluationStrategy(dataLeftEye, dataRightEye, calibPlane, mediumErrorLimitInt3, badErrorLimitInt3, errorReportingService);
            }
            else
            {
                // Any model not matched above falls back to the default limits of 12 and 24.
                calibrationEvaluationStrategy = new MultipleErrorVectorCalibrationEvaluationStrategy(dataLeftEye, dataRightEye, calibPlane, mediumErrorLimit, badErrorLimit, errorReportingService);
            }

            // A strategy returns 0 when the data cannot be evaluated, which reads the same as a
            // bad or moderate calibration.
            return calibrationEvaluationStrategy.Grade();
        }
    }
}
