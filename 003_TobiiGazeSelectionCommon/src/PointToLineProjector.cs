/*
 * Returns the projection parameter t of a point onto the line through two points: the dot product
 * (P - start)·(end - start) divided by the squared length, which gives 0 at the start and 1 at the
 * end.
 */
using System;
using System.Windows;

namespace Tobii.GazeSelection.Common
{
    public static class PointToLineProjector
    {
        public static double Project(Tuple<Point, Point> line, Point point)
        {
            Point lineStart = line.Item1;
            Point lineEnd = line.Item2;
            Point p = point;

            double xx = (lineEnd.X - lineStart.X) * (lineEnd.X - lineStart.X);
            double yy = (lineEnd.Y - lineStart.Y) * (lineEnd.Y - lineStart.Y);
            double abLength = Math.Sqrt(xx + yy);
            // Example: the line (0,0)-(2,0) and the point (1,5) give 2/4 = 0.5.
            return ((lineStart.Y - p.Y) * (lineStart.Y - lineEnd.Y) - (lineStart.X - p.X) * (lineEnd.X - lineStart.X)) / (abLength * abLength);
        }
    }
}
