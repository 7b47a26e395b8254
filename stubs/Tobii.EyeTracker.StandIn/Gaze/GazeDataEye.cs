// Stands in for Tobii.Gaze.Core (the gaze SDK of the newer trackers): one eye of a gaze sample.
namespace Tobii.Gaze.Core
{
    public class GazeDataEye
    {
        public GazeDataEye(Point3D eyePositionFromEyeTrackerMM, Point3D eyePositionInTrackBoxNormalized, Point3D gazePointFromEyeTrackerMM, Point2D gazePointOnDisplayNormalized)
        {
            EyePositionFromEyeTrackerMM = eyePositionFromEyeTrackerMM;
            EyePositionInTrackBoxNormalized = eyePositionInTrackBoxNormalized;
            GazePointFromEyeTrackerMM = gazePointFromEyeTrackerMM;
            GazePointOnDisplayNormalized = gazePointOnDisplayNormalized;
        }

        public Point3D EyePositionFromEyeTrackerMM { get; private set; }

        public Point3D EyePositionInTrackBoxNormalized { get; private set; }

        public Point3D GazePointFromEyeTrackerMM { get; private set; }

        public Point2D GazePointOnDisplayNormalized { get; private set; }
    }
}
