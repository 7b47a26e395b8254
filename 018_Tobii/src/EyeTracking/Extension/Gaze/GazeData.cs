using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking.Extension.Gaze
{
    /// <summary>
    /// A gaze sample of the gaze SDK as DRANEMEX gaze data. The tracking status gives each eye's
    /// validity code: 0 certainly the eye, 1 probably, 2 either eye, 3 probably not, 4 not found.
    /// The gaze SDK reports no pupil size, so the diameters are 0.
    /// </summary>
    public sealed class GazeData : IDranemexGazeData
    {
        private readonly Tobii.Gaze.Core.GazeData _data;

        public GazeData(Tobii.Gaze.Core.GazeData data)
        {
            _data = data;
        }

        public long TimestampMicroSec { get { return _data.Timestamp; } }

        public Point3D LeftEyePos { get { return ToPoint(_data.Left.EyePositionFromEyeTrackerMM); } }

        public Point3D RightEyePos { get { return ToPoint(_data.Right.EyePositionFromEyeTrackerMM); } }

        public Point3D LeftEyeRelativePos { get { return ToPoint(_data.Left.EyePositionInTrackBoxNormalized); } }

        public Point3D RightEyeRelativePos { get { return ToPoint(_data.Right.EyePositionInTrackBoxNormalized); } }

        public Point3D LeftEyeGazePoint { get { return ToPoint(_data.Left.GazePointFromEyeTrackerMM); } }

        public Point3D RightEyeGazePoint { get { return ToPoint(_data.Right.GazePointFromEyeTrackerMM); } }

        public Point2D LeftEyeRelativeGazePoint { get { return ToPoint(_data.Left.GazePointOnDisplayNormalized); } }

        public Point2D RightEyeRelativeGazePoint { get { return ToPoint(_data.Right.GazePointOnDisplayNormalized); } }

        public DranemexEyeValidity ValidityLeftEye { get { return Validity(true); } }

        public DranemexEyeValidity ValidityRightEye { get { return Validity(false); } }

        public double LeftEyePupilDiameter { get { return 0; } }

        public double RightEyePupilDiameter { get { return 0; } }

        private DranemexEyeValidity Validity(bool left)
        {
            switch (_data.TrackingStatus)
            {
                case Tobii.Gaze.Core.TrackingStatus.BothEyesTracked:
                    return DranemexEyeValidity.Validity0;
                case Tobii.Gaze.Core.TrackingStatus.OnlyLeftEyeTracked:
                    return left ? DranemexEyeValidity.Validity0 : DranemexEyeValidity.Validity4;
                case Tobii.Gaze.Core.TrackingStatus.OnlyRightEyeTracked:
                    return left ? DranemexEyeValidity.Validity4 : DranemexEyeValidity.Validity0;
                case Tobii.Gaze.Core.TrackingStatus.OneEyeTrackedProbablyLeft:
                    return left ? DranemexEyeValidity.Validity1 : DranemexEyeValidity.Validity3;
                case Tobii.Gaze.Core.TrackingStatus.OneEyeTrackedProbablyRight:
                    return left ? DranemexEyeValidity.Validity3 : DranemexEyeValidity.Validity1;
                case Tobii.Gaze.Core.TrackingStatus.OneEyeTrackedUnknownWhich:
                    return DranemexEyeValidity.Validity2;
                default:
                    return DranemexEyeValidity.Validity4;
            }
        }

        private static Point3D ToPoint(Tobii.Gaze.Core.Point3D point)
        {
            return new Point3D(point.X, point.Y, point.Z);
        }

        private static Point2D ToPoint(Tobii.Gaze.Core.Point2D point)
        {
            return new Point2D(point.X, point.Y);
        }
    }
}
