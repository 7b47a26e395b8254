// Stands in for Tobii.Gaze.Core (the gaze SDK of the newer trackers): one sample of a
// calibration, where it was shown and where each eye was mapped; a status above 0 is valid.
namespace Tobii.Gaze.Core
{
    public class CalibrationPointData
    {
        public Point2D TruePosition { get; internal set; }

        public Point2D LeftMapPosition { get; internal set; }

        public int LeftStatus { get; internal set; }

        public Point2D RightMapPosition { get; internal set; }

        public int RightStatus { get; internal set; }
    }
}
