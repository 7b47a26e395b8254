namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Shapes;

    /// <summary>
    /// The points where a line segment crosses the edges of a closed polygon, ordered along the
    /// line from its start.
    /// </summary>
    public class PolygonIntersection
    {
        #region Constructors and Destructors

        public PolygonIntersection(Line line, IList<Point> polygon)
        {
            var start = new Point(line.X1, line.Y1);
            var end = new Point(line.X2, line.Y2);
            var intersections = new List<Point>();

            for (var i = 0; i < polygon.Count; i++)
            {
                Point crossing;
                if (TryIntersect(start, end, polygon[i], polygon[(i + 1) % polygon.Count], out crossing)
                    && !intersections.Contains(crossing))
                {
                    intersections.Add(crossing);
                }
            }

            this.Intersections = intersections.OrderBy(p => (p - start).LengthSquared).ToList();
        }

        #endregion Constructors and Destructors

        #region Public Properties

        public IList<Point> Intersections { get; private set; }

        #endregion Public Properties

        #region Methods

        /// <summary>
        /// Parallel segments, overlapping ones included, give no crossing.
        /// </summary>
        private static bool TryIntersect(Point a0, Point a1, Point b0, Point b1, out Point crossing)
        {
            crossing = default(Point);
            var r = a1 - a0;
            var s = b1 - b0;
            var denominator = Vector.CrossProduct(r, s);
            if (denominator == 0)
            {
                return false;
            }

            var t = Vector.CrossProduct(b0 - a0, s) / denominator;
            var u = Vector.CrossProduct(b0 - a0, r) / denominator;
            if (t < 0 || t > 1 || u < 0 || u > 1)
            {
                return false;
            }

            crossing = a0 + t * r;
            return true;
        }

        #endregion Methods
    }
}
