// Stands in for Tobii.Gaze.Core (the gaze SDK of the newer trackers): a point in space.
namespace Tobii.Gaze.Core
{
    public struct Point3D
    {
        public Point3D(double x, double y, double z)
            : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Z { get; private set; }
    }
}
