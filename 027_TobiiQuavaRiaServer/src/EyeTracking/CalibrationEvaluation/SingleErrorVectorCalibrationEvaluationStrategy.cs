/*
 * Grades a calibration on a 1 to 3 scale for each eye and returns the worse eye's grade. For each
 * eye, it gets per-target details from the base class. The eye gets grade 1 if any target lacks
 * sufficient data, otherwise 2 if any target's average gaze distance exceeds the limit, otherwise
 * 3. A per-target summary is logged through the error reporting service held by the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tobii.EyeTracking.Utilities;
using Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.Server.EyeTracking.CalibrationEvaluation
{
    /// <summary>
    /// Calibration evaluation strategy that grades calibrations on single arrpoximated error vectors.
    /// </summary>
    internal class SingleErrorVectorCalibrationEvaluationStrategy : CalibrationEvaluationStrategy
    {
        /// <summary>
        /// The comparison is strictly greater-than, so an average of exactly 24 still passes.
        /// </summary>
        private const int MaxAverageDistance = 24; //maximum average distance between gaze data and target.
        public SingleErrorVectorCalibrationEvaluationStrategy(IDictionary<Point2D, IList<Point2D>> dataLeftEye, IDictionary<Point2D, IList<Point2D>> dataRightEye, CalibPlane calibPlane, IErrorReportingService errorReportingService)
            :
            base(dataLeftEye, dataRightEye, calibPlane, errorReportingService)
        {
        }

        /// <summary>
        /// Returns the lowest of the left eye and right eye grades.
        /// </summary>
        public override int Grade()
        {
            var resultLeft = Grade(_dataLeftEye, _calibPlane, "Single error vector evaluation left eye grade: {0}{1}{2}");
            var resultRight = Grade(_dataRightEye, _calibPlane, "Single error vector evaluation right eye grade: {0}{1}{2}");

            // The weaker eye decides: left 3 and right 1 gives 1.
            return Math.Min(resultLeft, resultRight);
            
        }

        private int Grade(IDictionary<Point2D, IList<Point2D>> singleEyeCalibrationData, CalibPlane calibPlane, string logFormat)
        {
            var calibDataPointDetails = GetCalibResultDataPointDetails(singleEyeCalibrationData, calibPlane, 1);

            // log the calibration details
            StringBuilder sb = new StringBuilder();
            bool grade1 = false;
            foreach (var point2d in calibDataPointDetails.Keys)
            {
                if (!calibDataPointDetails[point2d].HasSufficientData)
                {
                    sb.AppendLine(string.Format("point ({0}) does not have sufficient data", point2d));
                    grade1 = true;
                }
            }

            // Only targets with sufficient data are measured, so missing data cannot also trigger
            // grade 2.
            bool grade3 = false;
            foreach (var point2d in calibDataPointDetails.Keys)
            {
                if (calibDataPointDetails[point2d].HasSufficientData)
                {
                    var dist = calibDataPointDetails[point2d].DistanceAverageToTargetPos;
                    // The asterisk uses the unrounded distance, so 24.04 prints as "24.0*".
                    sb.AppendLine(string.Format("point ({0}) ad: {1}{2}", point2d, Math.Round((decimal)dist, 1), dist > MaxAverageDistance ? "*" : string.Empty));
                    if (dist > MaxAverageDistance)
                    {
                        grade3 = true;
                    }
                }
            }

            // Grade 1 is assigned last so that insufficient data overrides a distance failure.
            // With no targets at all, the result stays 3.
            var result = 3;
            if (grade3)
                result = 2;
            if (grade1)
                result = 1;

            var details = sb.ToString();

            // The format's three slots receive the grade, a newline and the per-target lines.
            _errorReportingService.LogInfoFormat(logFormat, result, Environment.NewLine, details);
            return result;
        }

    }
}
