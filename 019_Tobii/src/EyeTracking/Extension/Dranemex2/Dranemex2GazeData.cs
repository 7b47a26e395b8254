/*
 * Converts one native DranemexGazeData struct into an immutable IDranemexGazeData. Every value is
 * copied out once in the constructor, and the properties only return the stored fields, so an
 * instance does not depend on the native struct after construction. Only some positional data is
 * filled from the native sample: eye positions carry distance only, relative positions carry
 * camera coordinates only, and the 3D gaze points are always zero.
 */
namespace Tobii.EyeTracking.Extension.Dranemex2 {
    using Tobii.EyeTracking.Common;
    using Tobii.EyeTracking.Utilities;
    using DranemexComp;

    /// <summary>
    /// Dranemex2 implementation of the gaze data structure.
    /// </summary>
    internal sealed class Dranemex2GazeData : IDranemexGazeData {
        private readonly long _timeStampMicroSec;

        private readonly Point3D _leftEyePos;
        private readonly Point3D _rightEyePos;

        private readonly Point3D _leftEyeRelativePos;
        private readonly Point3D _rightEyeRelativePos;

        private readonly Point3D _leftEyeGazePoint;
        private readonly Point3D _rightEyeGazePoint;

        private readonly Point2D _leftEyeRelativeGazePoint;
        private readonly Point2D _rightEyeRelativeGazePoint;

        private readonly DranemexEyeValidity _validityLeftEye;
        private readonly DranemexEyeValidity _validityRightEye;

        private readonly double _leftEyePupilDiameter;
        private readonly double _rightEyePupilDiameter;

        /// <summary>
        /// Initializes a new instance of the <see cref="Dranemex2GazeData"/> class.
        /// </summary>
        /// <param name="dataItem">Native object this entity represents.</param>        
        internal Dranemex2GazeData(ref DranemexGazeData dataItem) {            
            // Combines the native seconds and microseconds parts into one microsecond count; for
            // example, 3 s and 250 µs give 3 * 1000000 + 250 = 3000250.
            this._timeStampMicroSec = dataItem.timestamp_microsec + dataItem.timestamp_sec * 1000000;

            // Only the Z coordinate is set, from the native per-eye distance; X and Y are always
            // 0.
            this._leftEyePos = new Point3D(0d, 0d, dataItem.distance_lefteye);
            this._rightEyePos = new Point3D(0d, 0d, dataItem.distance_righteye);

            // The camera-relative position uses the native camera x and y, with Z fixed at 0.
            this._leftEyeRelativePos = new Point3D(dataItem.x_camerapos_lefteye, dataItem.y_camerapos_lefteye, 0d);
            this._rightEyeRelativePos = new Point3D(dataItem.x_camerapos_righteye, dataItem.y_camerapos_righteye, 0d);

            // Nothing from the native struct is used here, so both gaze points are the origin (0,
            // 0, 0) for every sample.
            this._leftEyeGazePoint = new Point3D(0d, 0d, 0d);
            this._rightEyeGazePoint = new Point3D(0d, 0d, 0d);

            // The 2D relative gaze points are the only gaze coordinates taken from the native
            // sample.
            this._leftEyeRelativeGazePoint = new Point2D(dataItem.x_gazepos_lefteye, dataItem.y_gazepos_lefteye);
            this._rightEyeRelativeGazePoint = new Point2D(dataItem.x_gazepos_righteye, dataItem.y_gazepos_righteye);

            // The native validity value is cast straight to DranemexEyeValidity with no range
            // check, so an unknown native value becomes an unnamed enum value rather than an
            // exception.
            this._validityLeftEye = (DranemexEyeValidity)dataItem.validity_lefteye;
            this._validityRightEye = (DranemexEyeValidity)dataItem.validity_righteye;

            this._leftEyePupilDiameter = dataItem.diameter_pupil_lefteye;
            this._rightEyePupilDiameter = dataItem.diameter_pupil_righteye;
        }
        
        public long TimestampMicroSec {
            get { return this._timeStampMicroSec; }
        }

        public Point3D LeftEyePos {
            get { return this._leftEyePos; }
        }

        public Point3D RightEyePos {
            get { return this._rightEyePos; }
        }

        public Point3D LeftEyeRelativePos {
            get { return this._leftEyeRelativePos; }
        }

        public Point3D RightEyeRelativePos {
            get { return this._rightEyeRelativePos; }
        }

        public Point3D LeftEyeGazePoint {
            get { return this._leftEyeGazePoint; }
        }

        public Point3D RightEyeGazePoint {
            get { return this._rightEyeGazePoint; }
        }

        public Point2D LeftEyeRelativeGazePoint {
            get { return this._leftEyeRelativeGazePoint; }
        }

        public Point2D RightEyeRelativeGazePoint {
            get { return this._rightEyeRelativeGazePoint; }
        }

        public DranemexEyeValidity ValidityLeftEye {
            get { return this._validityLeftEye; }
        }

        public DranemexEyeValidity ValidityRightEye {
            get { return this._validityRightEye; }
        }

        public double LeftEyePupilDiameter {
            get { return this._leftEyePupilDiameter; }
        }

        public double RightEyePupilDiameter {
            get { return this._rightEyePupilDiameter; }
        }
    }
}
