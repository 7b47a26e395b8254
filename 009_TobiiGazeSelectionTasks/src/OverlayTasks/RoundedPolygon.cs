namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// A polygon whose corners are rounded off by curves of the given roundness (at most half of
    /// each edge), given as a geometry.
    /// </summary>
    public class RoundedPolygon
    {
        #region Constructors and Destructors

        public RoundedPolygon()
        {
            this.Points = new PointCollection();
        }

        #endregion Constructors and Destructors

        #region Public Properties

        public double ArcRoundness { get; set; }

        public bool IsClosed { get; set; }

        public PointCollection Points { get; private set; }

        public Geometry Data
        {
            get
            {
                var count = this.Points.Count;
                if (count < 3)
                {
                    return new PathGeometry();
                }

                var figure = new PathFigure { IsClosed = this.IsClosed };
                for (var i = 0; i < count; i++)
                {
                    var previous = this.Points[(i - 1 + count) % count];
                    var corner = this.Points[i];
                    var next = this.Points[(i + 1) % count];
                    var before = this.TowardsNeighbour(corner, previous);
                    var after = this.TowardsNeighbour(corner, next);

                    if (i == 0)
                    {
                        figure.StartPoint = before;
                    }
                    else
                    {
                        figure.Segments.Add(new LineSegment(before, true));
                    }

                    figure.Segments.Add(new QuadraticBezierSegment(corner, after, true));
                }

                return new PathGeometry(new[] { figure });
            }
        }

        #endregion Public Properties

        #region Methods

        private Point TowardsNeighbour(Point corner, Point neighbour)
        {
            var edge = neighbour - corner;
            var length = edge.Length;
            if (length == 0)
            {
                return corner;
            }

            return corner + edge * (Math.Min(this.ArcRoundness, length / 2) / length);
        }

        #endregion Methods
    }
}
