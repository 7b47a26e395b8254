using Tobii.EyeTracking;
using Tobii.EyeTracking.Utilities;

namespace Tobii.QuavaRia.Server.Presentation
{
    /// <summary>
    /// What the positioning guide shows of one gaze sample: which eyes were found, where they are
    /// in the track box (relative, 0..1), how far the user is (mm) and the usable distance range.
    /// </summary>
    public class DranemexTrackStatusDataItem
    {
        public DranemexTrackStatusDataItem(DranemexEye eyesFound, Point2D leftEyeRelativePos, Point2D rightEyeRelativePos,
            double distance, double minDistance, double maxDistance)
        {
            EyesFound = eyesFound;
            LeftEyeRelativePos = leftEyeRelativePos;
            RightEyeRelativePos = rightEyeRelativePos;
            Distance = distance;
            MinDistance = minDistance;
            MaxDistance = maxDistance;
        }

        public DranemexEye EyesFound { get; private set; }
        public Point2D LeftEyeRelativePos { get; private set; }
        public Point2D RightEyeRelativePos { get; private set; }
        public double Distance { get; private set; }
        public double MinDistance { get; private set; }
        public double MaxDistance { get; private set; }
    }
}
