/*
 * Converts raw per-eye calibration samples, keyed by Point2D target, into a CalibrationResult of
 * WPF Points. It also decides which eye produced data and asks CalibResultDataEvaluator for a
 * grade. When only one eye has samples, that eye's dictionary fills both eye slots, the eye is
 * graded against itself, and the result is marked one-eyed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Tobii.EyeTracking.Common;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.EyeTracking.Utilities;
using Tobii.QuavaRia.Server.EyeTracking.CalibrationEvaluation;
using Eye = Tobii.QuavaRia.Common.Data.Eye;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public static class CalibrationDataConverter
    {
        public static CalibrationResult CreateCalibResultData(IDranemexCalibData value, CalibPlane calibPlane, EyeTrackerInfo eyeTrackerInfo, IErrorReportingService errorReportingService)
        {
            // A null input yields CalibrationResult.Empty instead of throwing.
            if (value == null)
            {
                return CalibrationResult.Empty;
            }
            var dataLeftEye = ToPointDictionary(value.DataLeftEye);
            var dataRightEye = ToPointDictionary(value.DataRightEye);

            var detectedEye = Eye.None;

            var hasLeftEyeData = HasAtLeastOneDataPoint(value.DataLeftEye);
            var hasRightEyeData = HasAtLeastOneDataPoint(value.DataRightEye);

            // When neither eye has any sample, the grade stays 1, the detected eye stays None, and
            // IsOneEyed ends up false.
            var calibGrade = 1;
            if (hasLeftEyeData || hasRightEyeData)
            {
                if (!hasLeftEyeData)
                {
                    detectedEye = Eye.Right;
                    dataLeftEye = dataRightEye;
                    // The raw right-eye dictionary is passed as both arguments, so the evaluator
                    // sees identical left and right data.
                    calibGrade = CalibResultDataEvaluator.Grade(value.DataRightEye, value.DataRightEye, calibPlane, eyeTrackerInfo, errorReportingService);
                }
                else if (!hasRightEyeData)
                {
                    detectedEye = Eye.Left;
                    dataRightEye = dataLeftEye;
                    calibGrade = CalibResultDataEvaluator.Grade(value.DataLeftEye, value.DataLeftEye, calibPlane, eyeTrackerInfo, errorReportingService);
                }
                else
                {
                    detectedEye = Eye.Both;
                    calibGrade = CalibResultDataEvaluator.Grade(value.DataLeftEye, value.DataRightEye, calibPlane, eyeTrackerInfo, errorReportingService);
                }
            }
            return new CalibrationResult(ToListOfPoints(value.TargetPoints),
                                         dataLeftEye,
                                         dataRightEye,
                                         detectedEye == Eye.Left || detectedEye == Eye.Right,
                                         detectedEye,
                                         calibGrade);

        }

        private static bool HasAtLeastOneDataPoint(IDictionary<Point2D, IList<Point2D>> data)
        {
            // A target whose sample list is empty does not count, so a dictionary whose targets
            // all map to empty lists gives false.
            return data.Values.Any(datapoints => datapoints.Count > 0);
        }

        private static Dictionary<Point, List<Point>> ToPointDictionary(IDictionary<Point2D, IList<Point2D>> data)
        {
            return data.ToDictionary(x => ToPoint(x.Key), x => ToListOfPoints(x.Value));
        }

        private static List<Point> ToListOfPoints(IList<Point2D> points)
        {
            return points.Select(ToPoint).ToList();
        }

        private static Point ToPoint(Point2D point)
        {
            return new Point(point.X, point.Y);
        }
    }
}
