/*
 * Smooths gaze coordinates in screen pixels with a weight that falls as eye velocity rises, so
 * slow fixations are heavily averaged while fast movements pass almost unfiltered. Each valid
 * point is converted to pixels and appended to a 0.25 s window. UpdateState derives the sampling
 * rate, the angular velocity across the window and an outlier check from that window to set
 * _alpha, which then blends the new point into the running output. The output is converted back to
 * normalized space and raised with the input's timestamp.
 */
using System;
using System.Linq;
using System.Windows;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Filters;
using Tobii.QuavaRia.Utilities;
using System.Collections.Generic;

namespace Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters
{
    internal class FilterCToCVelocitySmoother : IInteractionFilter, ICoordinateFilter, ICoordinateProvider
    {
        private const double _nominalSamplingFrequency = 60;
        
        private const double _maxAlpha = 60;

        private const double _pushAlpha = 5;

       
        private ICoordinateProvider _coordinateProvider;

        private EyeTrackingFilterSet _parent;

        private double _timeWindowLengthSeconds = 0.25;

        private double _maxVelocity = 400;

        /// <summary>
        /// Weight of the previous output; it stays 0 until the window spans some time, so the first
        /// outputs equal the inputs.
        /// </summary>
        private double _alpha;

        private Queue<TimestampedPoint> _inputFifo = new Queue<TimestampedPoint>();

        private Point _pixelOutput;
  
        
        public FilterCToCVelocitySmoother(EyeTrackingFilterSet parent)
        {
            _parent = parent;
        }

        private void HandleCoordinate(TimestampedPoint coordinate)
        {
            if (double.IsNaN(coordinate.Point.X) || double.IsNaN(coordinate.Point.Y))
            {
                return;
            }

            var pixelCoordinate = _parent.FilterContext.NormalizedToScreen(coordinate.Point);

            // Seeds the output on the first point; the window never drops below two entries, so
            // this happens once.
            if (_inputFifo.Count == 0)
            {
                _pixelOutput = pixelCoordinate;
            }

            AddToInputFifo(new TimestampedPoint(pixelCoordinate, coordinate.Timestamp));

            UpdateState();
            _pixelOutput = WeightedAverage(_pixelOutput, pixelCoordinate, _alpha);

            Point normalizedOutput = _parent.FilterContext.ScreenToNormalized(_pixelOutput);

            EventHandler<CoordinateEventArgs> handler = Coordinate;
            if (handler != null)
            {
                handler(this, new CoordinateEventArgs(new TimestampedPoint(normalizedOutput, coordinate.Timestamp)));
            }
        }

        private void AddToInputFifo(TimestampedPoint entry)
        {
            _inputFifo.Enqueue(entry);

            while (_inputFifo.Count > 2 && (Math.Abs((double)entry.Timestamp - (double)_inputFifo.Peek().Timestamp) / 1000000.0 > _timeWindowLengthSeconds))
            {
                _inputFifo.Dequeue();
            }
        }

        private void UpdateState()
        {
            // With fewer than two points or a zero time span, _alpha keeps its previous value.
            if (_inputFifo.Count < 2)
            {
                return;
            }

            double firstTimestampInSeconds = (double)_inputFifo.Last().Timestamp;
            double lastTimestampInSeconds = (double)_inputFifo.First().Timestamp;
            double totalTimeInSeconds = (firstTimestampInSeconds - lastTimestampInSeconds) / 1000000.0;

            if (totalTimeInSeconds <= 0.0)
            {
                return;
            }

            double samplingFrequency = (_inputFifo.Count() - 1) / totalTimeInSeconds;
            double totalMovementOfSampledPoints = _inputFifo.First().Point.DistanceTo(_inputFifo.Last().Point);
            // Velocity in degrees per second from the straight distance between the oldest and
            // newest points, not the path length.
            double pointsPerSecond = _parent.FilterContext.PixelsToDegrees(totalMovementOfSampledPoints) / totalTimeInSeconds;

            double filterSlowness = _maxAlpha * samplingFrequency / _nominalSamplingFrequency;

            // The exponent runs from 1 at rest to −1 at 400 °/s. At 60 Hz, 0 °/s gives alpha 60,
            // about 19 °/s gives ln 20 ≈ ln 401 / 2 and so alpha ≈ 1, and 400 °/s gives 1/60.
            double alpha = Math.Pow(filterSlowness, 1 - 2 * Math.Log(pointsPerSecond + 1) / Math.Log(_maxVelocity + 1));
            
            // The median and spread use only the newest four points at most, taken newest first.
            Point windowMedian = TimeStampedPointUtils.Median(_inputFifo.Reverse().Take(Math.Min(_inputFifo.Count, 4)));

            double stdDev = StandardDeviationOfDistances(_inputFifo.Reverse().Take(Math.Min(_inputFifo.Count, 4)), windowMedian);

            // If the output sits more than three deviations from that median, alpha is capped at 5
            // × rate/60 so the output catches up. Identical points give a deviation of 0, so any
            // lag at all triggers the cap.
            if (_pixelOutput.DistanceTo(windowMedian) > 3 * stdDev)
            {
                alpha = Math.Min(alpha, _pushAlpha * samplingFrequency / _nominalSamplingFrequency);
            }
            
            _alpha = alpha;
        }

        private void NewCoordinate(object sender, CoordinateEventArgs e)
        {
            HandleCoordinate(e.CoordinateItem);
        }

        #region ICoordinateFilter Members

        public ICoordinateProvider CoordinateProvider
        {
            set
            {
                if (_coordinateProvider != null)
                {
                    _coordinateProvider.Coordinate -= NewCoordinate;
                }
                _coordinateProvider = value;
                if (_coordinateProvider != null)
                {
                    _coordinateProvider.Coordinate += NewCoordinate;
                }
            }
        }

        #endregion

        #region ICoordinateProvider Members

        public event EventHandler<CoordinateEventArgs> Coordinate;

        #endregion

        private static Point WeightedAverage(Point p, Point q, double alpha)
        {
            return new Point((alpha * p.X + q.X) / (alpha + 1),
                             (alpha * p.Y + q.Y) / (alpha + 1));
        }
        private double StandardDeviationOfDistances(IEnumerable<TimestampedPoint> points, Point mean)
        {
            double sum = 0;
            int count = 0;
            
            foreach (TimestampedPoint point in points)
            {
                double distance = point.Point.DistanceTo(mean);
                sum += distance * distance;
                count++;
            }

            // Divides by count − 1; UpdateState calls this only with at least two points, so the
            // divisor is at least 1.
            return Math.Sqrt(sum / (count - 1));
        }
    }
}
