namespace Tobii.QuavaRia.Utilities
{
    using System;
    using System.Windows;

    /// <summary>
    ///     Extensions on the <see cref="Point"/> type.
    /// </summary>
    public static class PointExtensions
    {
        /// <summary>
        ///     The straight-line distance between two points.
        /// </summary>
        public static double DistanceTo(this Point point, Point other)
        {
            return Math.Sqrt(Math.Pow(point.X - other.X, 2) + Math.Pow(point.Y - other.Y, 2));
        }
    }
}
