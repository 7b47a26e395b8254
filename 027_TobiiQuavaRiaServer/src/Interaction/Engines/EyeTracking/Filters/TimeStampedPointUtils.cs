/*
 * Computes a per-axis median of timestamped points by sorting X and Y separately, so the result
 * need not be one of the inputs; an empty sequence throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters
{
    internal class TimeStampedPointUtils
    {
        public static Point Median(IEnumerable<TimestampedPoint> points)
        {
            List<double> xPositions = new List<double>();
            List<double> yPositions = new List<double>();

            foreach (TimestampedPoint point in points)
            {
                xPositions.Add(point.Point.X);
                yPositions.Add(point.Point.Y);
            }

            if (xPositions.Count < 1)
            {
                throw new ArgumentException("At least one point needed for a median calculation.", "points");
            }

            xPositions.Sort();
            yPositions.Sort();

            // Index Count / 2 takes the upper middle value for even counts, e.g. the third of four
            // sorted values.
            return new Point(xPositions[xPositions.Count / 2], yPositions[yPositions.Count / 2]);
        }
    }
}
