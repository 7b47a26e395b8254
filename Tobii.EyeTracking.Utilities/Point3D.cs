namespace Tobii.EyeTracking.Utilities
{
    /// <summary>
    /// A point in space, e.g. an eye position or a corner of the calibration plane, in millimetres.
    /// </summary>
    public class Point3D
    {
        public Point3D(double x, double y, double z) {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Z { get; private set; }

        public override string ToString() {
            return string.Format("Point3D [X={0} , Y={1} , Z={2} ]", X, Y, Z);
        }
    }
}
