using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Tobii.EyeTracking.Utilities;
using Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.Server.EyeTracking.CalibrationEvaluation
{
    /// <summary>
    /// Calibration evaluation strategy that grades calibrations on the error vectors of all samples:
    /// the mean length of the vectors from each target to its samples, in display units, is held
    /// against a medium and a bad error limit.
    /// </summary>
    internal class MultipleErrorVectorCalibrationEvaluationStrategy : CalibrationEvaluationStrategy
    {
        private const int SufficientDataLimit = 1;
        private readonly double _mediumErrorLimit;
        private readonly double _badErrorLimit;

        public MultipleErrorVectorCalibrationEvaluationStrategy(IDictionary<Point2D, IList<Point2D>> dataLeftEye, IDictionary<Point2D, IList<Point2D>> dataRightEye, CalibPlane calibPlane, double mediumErrorLimit, double badErrorLimit, IErrorReportingService errorReportingService)
            : base(dataLeftEye, dataRightEye, calibPlane, errorReportingService)
        {
            _mediumErrorLimit = mediumErrorLimit;
            _badErrorLimit = badErrorLimit;
        }

        /// <summary>
        /// Returns the lowest of the left eye and right eye grades: 3 good, 2 medium, 1 bad, 0 when
        /// there is no data to grade.
        /// </summary>
        public override int Grade()
        {
            var resultLeft = Grade(_dataLeftEye, "Multiple error vector evaluation left eye grade: {0}{1}{2}");
            var resultRight = Grade(_dataRightEye, "Multiple error vector evaluation right eye grade: {0}{1}{2}");
            return Math.Min(resultLeft, resultRight);
        }

        private int Grade(IDictionary<Point2D, IList<Point2D>> singleEyeCalibrationData, string logFormat)
        {
            if (singleEyeCalibrationData == null || singleEyeCalibrationData.Count == 0)
            {
                return 0;
            }

            Size screenSize = CalibPlaneHelper.GetScreenSizeFromCalibPlane(_calibPlane);
            var sb = new StringBuilder();
            var result = 3;
            foreach (var pair in singleEyeCalibrationData)
            {
                if (pair.Value == null || pair.Value.Count < SufficientDataLimit)
                {
                    sb.AppendLine(string.Format("point ({0}) does not have sufficient data", pair.Key));
                    result = 1;
                    continue;
                }

                double meanError = pair.Value.Average(sample => Math.Sqrt(
                    Math.Pow((sample.X - pair.Key.X) * screenSize.Width, 2) + Math.Pow((sample.Y - pair.Key.Y) * screenSize.Height, 2)));
                sb.AppendLine(string.Format("point ({0}) me: {1}", pair.Key, Math.Round((decimal)meanError, 1)));
                if (meanError > _badErrorLimit)
                {
                    result = 1;
                }
                else if (meanError > _mediumErrorLimit)
                {
                    result = Math.Min(result, 2);
                }
            }

            _errorReportingService.LogInfoFormat(logFormat, result, Environment.NewLine, sb.ToString());
            return result;
        }
    }
}
