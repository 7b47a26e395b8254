// Stands in for Tobii.Gaze.Core (the gaze SDK of the newer trackers): a gaze sample of both eyes.
namespace Tobii.Gaze.Core
{
    public class GazeData
    {
        public GazeData(long timestamp, TrackingStatus trackingStatus, GazeDataEye left, GazeDataEye right)
        {
            Timestamp = timestamp;
            TrackingStatus = trackingStatus;
            Left = left;
            Right = right;
        }

        /// <summary>
        /// Microseconds.
        /// </summary>
        public long Timestamp { get; private set; }

        public TrackingStatus TrackingStatus { get; private set; }

        public GazeDataEye Left { get; private set; }

        public GazeDataEye Right { get; private set; }
    }
}
