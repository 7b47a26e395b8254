using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    /// <summary>
    /// Least-squares fit of a line through points (Y as a function of X), with the coefficient of
    /// determination of the fit.
    /// </summary>
    public class LinearRegressionCalculator
    {
        private readonly IList<Point> _points;

        public LinearRegressionCalculator(IEnumerable<Point> points)
        {
            _points = points.ToList();
        }

        /// <summary>
        /// 1 for a perfect fit, 0 when the line explains nothing; set by CalculateLine.
        /// </summary>
        public double RSquared { get; private set; }

        public Line CalculateLine()
        {
            var n = _points.Count;
            var meanX = _points.Average(p => p.X);
            var meanY = _points.Average(p => p.Y);
            var sxx = _points.Sum(p => (p.X - meanX) * (p.X - meanX));
            var sxy = _points.Sum(p => (p.X - meanX) * (p.Y - meanY));
            var syy = _points.Sum(p => (p.Y - meanY) * (p.Y - meanY));

            var slope = n < 2 || sxx == 0 ? 0 : sxy / sxx;
            var line = new Line(slope, meanY - slope * meanX);
            RSquared = sxx == 0 || syy == 0 ? 0 : (sxy * sxy) / (sxx * syy);
            return line;
        }
    }
}
