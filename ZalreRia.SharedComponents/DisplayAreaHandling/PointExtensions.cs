using System.Windows;

namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    public static class PointExtensions
    {
        /// <summary>
        /// The straight-line distance between the two points.
        /// </summary>
        public static double DistanceTo(this Point point, Point other)
        {
            return (point - other).Length;
        }
    }
}
