using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// Fits linear functions of time to the x and y diu coordinates of the provided data points, ignoring the data points within the specified number of milliseconds after the first one.
    /// The points from where both coordinates have reached their fitted lines form a chain that is used to fit the functions again, and these points are placed in the filtered data points.
    /// </summary>
    public class SmoothPursuitCalculator
    {
        /// <summary>
        /// Both lists are kept by reference and read only on the first GetCoordinate call, so
        /// changes made before then affect the result.
        /// </summary>
        private readonly IList<DiuPoint> _dataPoints;
        private readonly IList<double> _timestamps;
        private readonly int _discardFirstDataPointsMilliseconds;
        private readonly int _minimumNumberOfDataPoints;
        private readonly double _minimumRSquareValueForFunctionFitting;
        private Line _xOfT;
        private Line _yOfT;

        /// <param name="dataPoints">The diu coordinates to filter.</param>
        /// <param name="timestamps">The timestamps to use when the x and y coordinate values must be retrieved, this list must have the same amount of items as dataPoints.</param>
        /// <param name="discardFirstDataPointsMilliseconds">The number of milliseconds of data points that should be ignored</param>
        /// <param name="minimumNumberOfDataPoints">Determines the minimum number of data points that should remain after the calculations are finished for offset correction to be recommended</param>
        /// <param name="minimumRSquareValueForFunctionFitting">The minimum accepted value for the RSquared property of the fit for the calculations to be deemed as succseeded.</param>
        public SmoothPursuitCalculator(IList<DiuPoint> dataPoints, IList<double> timestamps, int discardFirstDataPointsMilliseconds, int minimumNumberOfDataPoints, double minimumRSquareValueForFunctionFitting)
        {
            if (dataPoints == null)
            {
                throw new ArgumentNullException("dataPoints");
            }

            if (timestamps == null)
            {
                throw new ArgumentNullException("timestamps");
            }

            if (timestamps.Count != dataPoints.Count)
            {
                throw new ArgumentException("The lists dataPoints and timestamps must contain the same number of points.");
            }

            // Zero is accepted and keeps every point at or after the first timestamp.
            if (discardFirstDataPointsMilliseconds < 0)
            {
                throw new ArgumentException("The number of milliseconds of data points to ignore must be a positive value.");
            }

            if (minimumNumberOfDataPoints < 2)
            {
                throw new ArgumentException("The minimum number of data points required cannot be smaller than 2.");
            }

            if(minimumRSquareValueForFunctionFitting < 0 || minimumRSquareValueForFunctionFitting > 1)
            {
                throw new ArgumentException("The minimum specified RSquare value for fuction fitting must be larger or equal to zero and smaller or equal to one.");
            }

            _dataPoints = dataPoints;
            _timestamps = timestamps;
            _discardFirstDataPointsMilliseconds = discardFirstDataPointsMilliseconds;
            _minimumNumberOfDataPoints = minimumNumberOfDataPoints;
            _minimumRSquareValueForFunctionFitting = minimumRSquareValueForFunctionFitting;
        }

        /// <summary>
        /// These three properties keep their defaults (false, false, null) until GetCoordinate has
        /// been called once.
        /// </summary>
        public bool RecommendsOffsetCorrection { get; private set; }

        public bool CalculatedSmoothPursuitDataIsReliable { get; private set; }

        public IList<DiuPoint> FilteredDataPoints { get; private set; }

        /// <summary>
        /// Calculates the x and y coordinates of the position at the provided timestamp based on the linear regression model
        /// calculated on the first call
        /// </summary>
        /// <param name="timestamp">The timestamp</param>
        /// <returns>A diu coordinate if model could be calculated, otherwise NaN coordinate</returns>
        public DiuPoint GetCoordinate(double timestamp)
        {
            // Both lines are fitted on the first call, and later calls only evaluate them. If
            // either line is still null, NaN is returned and the next call tries again.
            if (_xOfT == null || _yOfT== null)
            {
                CalculateSmoothPersuiteData();
                if (_xOfT == null || _yOfT == null)
                {
                    return new DiuPoint(double.NaN, double.NaN);
                }
            }

            // The lines map time to coordinate, so timestamp must use the same unit and origin as
            // the input timestamps.
            return new DiuPoint(_xOfT.GetValue(timestamp), _yOfT.GetValue(timestamp));
        }

        private void CalculateSmoothPersuiteData()
        {
            var xPoints = new List<Point>();
            var yPoints = new List<Point>();

            for (var i = 0; i < _dataPoints.Count; i++)
            {
                // Keeps the points sharing the first timestamp plus those strictly after the
                // discard window. Example: with 200 ms and timestamps 0, 100, 200, 250, only 0 and
                // 250 are kept.
                if (_timestamps[i].Equals(_timestamps[0]) || _timestamps[i] - _timestamps[0] > _discardFirstDataPointsMilliseconds)
                {
                    // Point.X holds the time and Point.Y the coordinate, so each regression fits
                    // coordinate as a function of time.
                    xPoints.Add(new Point(_timestamps[i], _dataPoints[i].X));
                    yPoints.Add(new Point(_timestamps[i], _dataPoints[i].Y));
                }
            }

            var xOfTRegressionCalculator = new LinearRegressionCalculator(xPoints);
            var yOfTRegressionCalculator = new LinearRegressionCalculator(yPoints);

            // This first fit uses all kept points, and the chain below is judged against it.
            _xOfT = xOfTRegressionCalculator.CalculateLine();
            _yOfT = yOfTRegressionCalculator.CalculateLine();

            var xPointsChain = new List<Point>();
            var yPointsChain = new List<Point>();
            var filteredPointsChain = new List<DiuPoint>();

            var endOfChainReachedX = false;
            var endOfChainReachedY = false;
            var alreadyAddedFirstPoint = false;
            for (var i = 0; i < xPoints.Count; i++)
            {
                // Points with the first timestamp always start the chain. After them, points are
                // left out until both coordinates have reached their first-fit lines.
                if (alreadyAddedFirstPoint || PointAtIndexHasSameTimestampAsFirstPoint(i, xPoints, yPoints))
                {
                    xPointsChain.Add(xPoints[i]);
                    yPointsChain.Add(yPoints[i]);
                    filteredPointsChain.Add(new DiuPoint(xPoints[i].Y, yPoints[i].Y));
                }
                else
                {
                    if (false == endOfChainReachedX)
                    {
                        // Reached means on or past the line in the slope's direction: at or above
                        // it when rising, at or below it when falling. A zero slope counts as
                        // reached at once. The flags latch, so x and y may reach their lines at
                        // different points.
                        endOfChainReachedX = (_xOfT.Slope >= 0 && xPoints[i].Y >= _xOfT.GetValue(xPoints[i].X)) || (_xOfT.Slope <= 0 && xPoints[i].Y <= _xOfT.GetValue(xPoints[i].X));
                    }
                    if (false == endOfChainReachedY)
                    {
                        endOfChainReachedY = (_yOfT.Slope >= 0 && yPoints[i].Y >= _yOfT.GetValue(yPoints[i].X)) || (_yOfT.Slope <= 0 && yPoints[i].Y <= _yOfT.GetValue(yPoints[i].X));
                    }

                    // From the first point where both have reached their lines, every later point
                    // joins the chain.
                    if (endOfChainReachedX && endOfChainReachedY)
                    {
                        xPointsChain.Add(xPoints[i]);
                        yPointsChain.Add(yPoints[i]);
                        filteredPointsChain.Add(new DiuPoint(xPoints[i].Y, yPoints[i].Y));
                        alreadyAddedFirstPoint = true;
                    }
                }
            }

            // A refit needs at least two points. Otherwise the first fit and its RSquared are
            // kept.
            if (xPointsChain.Count >= 2)
            {
                xOfTRegressionCalculator = new LinearRegressionCalculator(xPointsChain);
                _xOfT = xOfTRegressionCalculator.CalculateLine();
            }
            if (yPointsChain.Count >= 2)
            {
                yOfTRegressionCalculator = new LinearRegressionCalculator(yPointsChain);
                _yOfT = yOfTRegressionCalculator.CalculateLine();
            }

            // The count includes the first-timestamp point, so with a minimum of 2 that point plus
            // one from the tail is enough.
            RecommendsOffsetCorrection = xPointsChain.Count >= _minimumNumberOfDataPoints;
            // The data counts as reliable when either axis, not necessarily both, exceeds the
            // threshold. An RSquared exactly equal to it does not count.
            CalculatedSmoothPursuitDataIsReliable = xOfTRegressionCalculator.RSquared > _minimumRSquareValueForFunctionFitting || yOfTRegressionCalculator.RSquared > _minimumRSquareValueForFunctionFitting;
            FilteredDataPoints = filteredPointsChain;

            Log.Debug(string.Format(CultureInfo.InvariantCulture, "Smooth persuit calculations done{0}Initial data points: {1}{0}Used data points: {2}, {3}{0}RSquared: ({4}, {5})", Environment.NewLine, _dataPoints.Count, xPoints.Count, filteredPointsChain.Count, xOfTRegressionCalculator.RSquared, yOfTRegressionCalculator.RSquared));
        }

        /// <summary>
        /// Index 0 always matches, since it is compared with itself.
        /// </summary>
        private static bool PointAtIndexHasSameTimestampAsFirstPoint(int i, List<Point> xPoints, List<Point> yPoints)
        {
            return xPoints[i].X.Equals(xPoints[0].X) && yPoints[i].X.Equals(yPoints[0].X);
        }
    }
}
