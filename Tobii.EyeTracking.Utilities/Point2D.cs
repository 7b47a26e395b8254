using System;

namespace Tobii.EyeTracking.Utilities
{
    /// <summary>
    /// An immutable point in a two-dimensional plane, e.g. a gaze point or a calibration point in normalized
    /// screen coordinates.
    /// </summary>
    public class Point2D
    {
        public Point2D(double x, double y) {
            X = x;
            Y = y;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        /// <summary>
        /// The Euclidean distance to another point.
        /// </summary>
        public double DistanceTo(Point2D other) {
            double dx = X - other.X;
            double dy = Y - other.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Points are equal when their coordinates are; calibration data is keyed by its points.
        /// </summary>
        public override bool Equals(object obj) {
            var other = obj as Point2D;
            return other != null && X == other.X && Y == other.Y;
        }

        public override int GetHashCode() {
            return X.GetHashCode() * 397 ^ Y.GetHashCode();
        }

        public override string ToString() {
            return string.Format("Point2D [X={0} , Y={1}]", X, Y);
        }
    }
}
