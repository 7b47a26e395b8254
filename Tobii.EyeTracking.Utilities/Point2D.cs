using System;

namespace Tobii.EyeTracking.Utilities
{
    /// <summary>
    /// A point in a two-dimensional plane, e.g. a gaze point or a calibration point in normalized
    /// screen coordinates.
    /// </summary>
    public class Point2D
    {
        public Point2D(double x, double y) {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        /// <summary>
        /// The Euclidean distance to another point.
        /// </summary>
        public double DistanceTo(Point2D other) {
            double dx = X - other.X;
            double dy = Y - other.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public override string ToString() {
            return string.Format("Point2D [X={0} , Y={1}]", X, Y);
        }
    }
}
