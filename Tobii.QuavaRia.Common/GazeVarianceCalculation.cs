using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// Running variance of one eye's gaze points: the mean squared distance of the latest points
    /// from their mean.
    /// </summary>
    public class GazeVarianceCalculation
    {
        public const int WindowSize = 10;

        private readonly Queue<Point> _points = new Queue<Point>();

        public void Clear()
        {
            _points.Clear();
        }

        /// <summary>
        /// Adds the point and returns the variance of the latest points (0 for the first).
        /// </summary>
        public double CalculateVariance(Point point)
        {
            _points.Enqueue(point);
            if (_points.Count > WindowSize)
                _points.Dequeue();

            double meanX = _points.Average(p => p.X);
            double meanY = _points.Average(p => p.Y);
            return _points.Average(p => (p.X - meanX) * (p.X - meanX) + (p.Y - meanY) * (p.Y - meanY));
        }
    }
}
