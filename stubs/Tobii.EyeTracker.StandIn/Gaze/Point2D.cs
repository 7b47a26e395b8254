// Stands in for Tobii.Gaze.Core (the gaze SDK of the newer trackers): a point on the display.
namespace Tobii.Gaze.Core
{
    public struct Point2D
    {
        public Point2D(double x, double y)
            : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }

        public double Y { get; private set; }
    }
}
