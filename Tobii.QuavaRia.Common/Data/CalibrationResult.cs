using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// A calibration: its target points, per target the gaze samples of each eye, the eye(s)
    /// detected and the grade.
    /// </summary>
    [DataContract]
    public class CalibrationResult
    {
        public static readonly CalibrationResult Empty = new CalibrationResult(
            new List<Point>(), new Dictionary<Point, List<Point>>(), new Dictionary<Point, List<Point>>(), false, Eye.None, 1);

        public CalibrationResult(List<Point> calibPoints, Dictionary<Point, List<Point>> dataLeftEye,
            Dictionary<Point, List<Point>> dataRightEye, bool isOneEyed, Eye detectedEye, int grade)
        {
            CalibPoints = calibPoints;
            DataLeftEye = dataLeftEye;
            DataRightEye = dataRightEye;
            IsOneEyed = isOneEyed;
            DetectedEye = detectedEye;
            Grade = grade;
        }

        [DataMember] public List<Point> CalibPoints { get; private set; }
        [DataMember] public Dictionary<Point, List<Point>> DataLeftEye { get; private set; }
        [DataMember] public Dictionary<Point, List<Point>> DataRightEye { get; private set; }
        [DataMember] public bool IsOneEyed { get; private set; }
        [DataMember] public Eye DetectedEye { get; private set; }
        [DataMember] public int Grade { get; private set; }
    }
}
