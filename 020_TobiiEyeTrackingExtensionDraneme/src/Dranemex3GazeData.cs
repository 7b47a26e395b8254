/*
 * Captures one SDK gaze sample as an IDranemexGazeData. The constructor reads each value from the
 * IGazeDataItem once, rebuilding every 3D and 2D point from its coordinates. The properties then
 * return those stored values. No field refers to the SDK item, so the values are fixed at
 * construction.
 */
namespace Tobii.EyeTracking.Extension.Dranemex3
{
    using Tobii.EyeTracking.Common;
    using Tobii.EyeTracking.IO;
    using Tobii.EyeTracking.Utilities;
    using Point2D = Tobii.EyeTracking.Utilities.Point2D;
    using Point3D = Tobii.EyeTracking.Utilities.Point3D;

    internal sealed class Dranemex3GazeData : IDranemexGazeData
    {
        /// <summary>
        /// Copied from Timestamp with no unit conversion, so it is in microseconds only if the SDK
        /// value is.
        /// </summary>
        private readonly long _timeStampMicroSec;
        private readonly Point3D _leftEyePos, _rightEyePos;
        private readonly Point3D _leftEyeRelativePos, _rightEyeRelativePos;
        private readonly Point3D _leftEyeGazePoint, _rightEyeGazePoint;
        private readonly Point2D _leftEyeRelativeGazePoint, _rightEyeRelativeGazePoint;
        private readonly DranemexEyeValidity _validityLeftEye, _validityRightEye;
        private readonly double _leftEyePupilDiameter, _rightEyePupilDiameter;

        internal Dranemex3GazeData(IGazeDataItem dataItem)
        {
            _timeStampMicroSec = dataItem.Timestamp;

            // Each SDK point is rebuilt from X, Y and Z into the Utilities Point3D that the
            // interface exposes.
            _leftEyePos = new Point3D(dataItem.LeftEyePosition3D.X, dataItem.LeftEyePosition3D.Y, dataItem.LeftEyePosition3D.Z);
            _rightEyePos = new Point3D(dataItem.RightEyePosition3D.X, dataItem.RightEyePosition3D.Y, dataItem.RightEyePosition3D.Z);

            // The relative positions are copied the same way, with no scaling or range check.
            _leftEyeRelativePos = new Point3D(dataItem.LeftEyePosition3DRelative.X, dataItem.LeftEyePosition3DRelative.Y, dataItem.LeftEyePosition3DRelative.Z);
            _rightEyeRelativePos = new Point3D(dataItem.RightEyePosition3DRelative.X, dataItem.RightEyePosition3DRelative.Y, dataItem.RightEyePosition3DRelative.Z);

            _leftEyeGazePoint = new Point3D(dataItem.LeftGazePoint3D.X, dataItem.LeftGazePoint3D.Y, dataItem.LeftGazePoint3D.Z);
            _rightEyeGazePoint = new Point3D(dataItem.RightGazePoint3D.X, dataItem.RightGazePoint3D.Y, dataItem.RightGazePoint3D.Z);

            // Only X and Y are taken, filling the relative gaze point properties.
            _leftEyeRelativeGazePoint = new Point2D(dataItem.LeftGazePoint2D.X, dataItem.LeftGazePoint2D.Y);
            _rightEyeRelativeGazePoint = new Point2D(dataItem.RightGazePoint2D.X, dataItem.RightGazePoint2D.Y);

            // A direct numeric cast: it relies on DranemexEyeValidity sharing the SDK validity
            // numbering, and undefined values pass through without a check.
            _validityLeftEye = (DranemexEyeValidity)dataItem.LeftValidity;
            _validityRightEye = (DranemexEyeValidity)dataItem.RightValidity;

            // Copied as reported, with no check against the eye's validity.
            _leftEyePupilDiameter = dataItem.LeftPupilDiameter;
            _rightEyePupilDiameter = dataItem.RightPupilDiameter;
        }

        #region IGazeData Implementation

        /// <summary>
        /// Returns the value read at construction, as does every property below.
        /// </summary>
        public long TimestampMicroSec
        {
            get { return _timeStampMicroSec; }
        }

        public Point3D LeftEyePos
        {
            get { return _leftEyePos; }
        }

        public Point3D RightEyePos
        {
            get { return _rightEyePos; }
        }

        public Point3D LeftEyeRelativePos
        {
            get { return _leftEyeRelativePos; }
        }

        public Point3D RightEyeRelativePos
        {
            get { return _rightEyeRelativePos; }
        }

        public Point3D LeftEyeGazePoint
        {
            get { return _leftEyeGazePoint; }
        }

        public Point3D RightEyeGazePoint
        {
            get { return _rightEyeGazePoint; }
        }

        public Point2D LeftEyeRelativeGazePoint
        {
            get { return _leftEyeRelativeGazePoint; }
        }

        public Point2D RightEyeRelativeGazePoint
        {
            get { return _rightEyeRelativeGazePoint; }
        }

        public DranemexEyeValidity ValidityLeftEye
        {
            get { return _validityLeftEye; }
        }

        public DranemexEyeValidity ValidityRightEye
        {
            get { return _validityRightEye; }
        }

        public double LeftEyePupilDiameter
        {
            get { return _leftEyePupilDiameter; }
        }

        public double RightEyePupilDiameter
        {
            get { return _rightEyePupilDiameter; }
        }

        #endregion IGazeData Implementation
    }
}
