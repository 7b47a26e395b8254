using System.Collections.Generic;
using System.Windows;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The server's current calibration: its target points and, per point, the gaze samples of
    /// each eye.
    /// </summary>
    public class CalibrationResult
    {
        public static readonly CalibrationResult Empty = new CalibrationResult();

        public CalibrationResult()
        {
            CalibrationPoints = new List<Point>();
            DataLeftEye = new Dictionary<Point, IList<Point>>();
            DataRightEye = new Dictionary<Point, IList<Point>>();
        }

        public IList<Point> CalibrationPoints { get; set; }
        public IDictionary<Point, IList<Point>> DataLeftEye { get; set; }
        public IDictionary<Point, IList<Point>> DataRightEye { get; set; }
        public bool IsOneEyed { get; set; }
        public Eye DetectedEye { get; set; }
        public int Grade { get; set; }
    }
}
