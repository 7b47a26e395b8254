using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking {
    /// <summary>
    ///   Calibration plane. Three independent points (3D points) specifying the calibration plane. The
    ///   points are specified in mm in the original eye tracker device coordinate system (DCS).
    /// </summary>
    public sealed class DranemexCalibPlane {
        private readonly Point3D _lowerLeft;
        private readonly Point3D _upperLeft;
        private readonly Point3D _upperRight;

        /// <summary>
        ///   Creates a <see cref="DranemexCalibPlane" /> instance using the specified coordinates.
        /// </summary>
        /// <param name="lowerLeft">lower left corner of the display in mm in the original eye tracker device coordinate system.</param>
        /// <param name="upperLeft">upper left corner of the display in mm in the original eye tracker device coordinate system.</param>
        /// <param name="upperRight">upper right corner of the display in mm in the original eye tracker device coordinate system.</param>
        public DranemexCalibPlane(Point3D lowerLeft, Point3D upperLeft, Point3D upperRight) {
            _lowerLeft = lowerLeft;
            _upperLeft = upperLeft;
            _upperRight = upperRight;
        }

        /// <summary>
        ///   The lower left corner of the display in mm in the original eye tracker device coordinate system.
        /// </summary>
        public Point3D LowerLeft {
            get { return _lowerLeft; }
        }

        /// <summary>
        ///   The upper left corner of the display in mm in the original eye tracker device coordinate system.
        /// </summary>
        public Point3D UpperLeft {
            get { return _upperLeft; }
        }

        /// <summary>
        ///   The upper right corner of the display in mm in the original eye tracker device coordinate system.
        /// </summary>
        public Point3D UpperRight {
            get { return _upperRight; }
        }
    }
}
