namespace Tobii.EyeTracking.Extension.Dranemex2 {
    using System;
    using System.Collections.Generic;
    using Tobii.EyeTracking.Common;
    using Tobii.EyeTracking.Utilities;

    /// <summary>
    /// Dranemex2 implementation of the Calibration Data Structure.
    /// </summary>
    internal sealed class Dranemex2CalibData : IDranemexCalibData {
        private readonly IList<Point2D> _targetPoints;
        private readonly IDictionary<Point2D, IList<Point2D>> _dataLeftEye;
        private readonly IDictionary<Point2D, IList<Point2D>> _dataRightEye;

        /// <summary>
        /// Initializes a new instance of the <see cref="Dranemex2CalibData"/> class.
        /// </summary>
        /// <param name="targetPoints">The target points.</param>
        /// <param name="dataLeftEye">The gaze map for left eye.</param>
        /// <param name="dataRightEye">The gaze map for right eye.</param>
        internal Dranemex2CalibData(IList<Point2D> targetPoints, IDictionary<Point2D, IList<Point2D>> dataLeftEye, IDictionary<Point2D, IList<Point2D>> dataRightEye) {
            _targetPoints = targetPoints;
            _dataLeftEye = dataLeftEye;
            _dataRightEye = dataRightEye;
        }

        public IList<Point2D> TargetPoints {
            get { return _targetPoints; }
        }

        public IDictionary<Point2D, IList<Point2D>> DataLeftEye {
            get { return _dataLeftEye; }
        }

        public IDictionary<Point2D, IList<Point2D>> DataRightEye {
            get { return _dataRightEye; }
        }

        public byte[] RawData {
            get { throw new NotSupportedException("Dranemex2 extension does not support raw calibration data."); }
        }
    }
}
