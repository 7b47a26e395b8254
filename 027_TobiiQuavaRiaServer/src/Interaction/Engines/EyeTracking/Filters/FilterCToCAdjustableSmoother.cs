/*
 * Smooths normalized gaze coordinates in screen pixels, using a blend strength set by the filter
 * context's slowness. Each valid point is converted to pixels and added to a 0.25 s window, which
 * serves only to measure the real sampling rate. The point is then blended into the running
 * output, and the result is converted back to normalized space and raised with the input's
 * timestamp. SlownessChanged events recompute the base weight, which is then scaled by the
 * measured rate on each sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Filters;

namespace Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters
{
    public class FilterCToCAdjustableSmoother : IInteractionFilter, ICoordinateFilter, ICoordinateProvider
    {
        private const double _timeWindowLengthSeconds = 0.25;

        private const double _nominalSamplingFrequency = 60;
        
        private ICoordinateProvider _coordinateProvider;

        private double _samplingFrequency = 60;
        
        private EyeTrackingFilterSet _parent;

        private Queue<TimestampedPoint> _inputFifo = new Queue<TimestampedPoint>();

        private Point _pixelOutput;

        private double _alpha;


        public FilterCToCAdjustableSmoother(EyeTrackingFilterSet parent)
        {
            _parent = parent;

            _parent.FilterContext.SlownessChanged += new EventHandler(FilterContext_SlownessChanged);

            AdjustForSlowness();
        }

        private void FilterContext_SlownessChanged(object sender, EventArgs e)
        {
            this.AdjustForSlowness();
        }

        private void AdjustForSlowness()
        {
            // Slowness is clamped to 0..100 and mapped through a 1.91 power curve: slowness 50
            // gives 20 × 0.5^1.91 ≈ 5.3, slowness 0 gives 0 (no smoothing) and slowness 100 gives
            // 20.
            var filterSlowness = Math.Max(0, Math.Min(100, _parent.FilterContext.Slowness));
            const double maxAlpha = 20;

            _alpha = maxAlpha * Math.Pow(filterSlowness / 100, 1.91d);           
        }


        private void HandleCoordinate(TimestampedPoint coordinate)
        {
            if (double.IsNaN(coordinate.Point.X) || double.IsNaN(coordinate.Point.Y)) {
                return;
            }

            var pixelCoordinate = _parent.FilterContext.NormalizedToScreen(coordinate.Point);

            // Seeds the output with the first point so the average does not start from (0,0); the
            // window never drops below two entries, so this happens only once per instance.
            if (_inputFifo.Count == 0)
            {
                _pixelOutput = pixelCoordinate;
            }

            AddToInputFifo(new TimestampedPoint(pixelCoordinate, coordinate.Timestamp));

            // Last() is the newest entry and First() the oldest; dividing by 1,000,000 turns the
            // timestamp difference into seconds.
            double firstTimestampInSeconds = (double)_inputFifo.Last().Timestamp;
            double lastTimestampInSeconds = (double)_inputFifo.First().Timestamp;
            double totalTimeInSeconds = (firstTimestampInSeconds - lastTimestampInSeconds) / 1000000.0;

            if (totalTimeInSeconds > 0.0)
            {
                // Intervals over elapsed time, e.g. 16 samples spanning 0.25 s give 15 / 0.25 = 60
                // Hz; with zero span the previous rate is kept.
                _samplingFrequency = (_inputFifo.Count() - 1) / totalTimeInSeconds;
            }

            // Scaling by rate/60 keeps the smoothing time roughly constant: at 120 Hz the weight
            // doubles, because twice as many samples arrive per second.
            double alphaModifiedWithSamplingFrequency = _alpha * _samplingFrequency / _nominalSamplingFrequency;

            _pixelOutput = WeightedAverage(_pixelOutput, pixelCoordinate, alphaModifiedWithSamplingFrequency);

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

            // Drops the oldest entries while they lie more than 0.25 s from the newest, but always
            // keeps at least two so a rate can still be measured.
            while (_inputFifo.Count > 2 && (Math.Abs((double)entry.Timestamp - (double)_inputFifo.Peek().Timestamp) / 1000000.0 > _timeWindowLengthSeconds))
            {
                _inputFifo.Dequeue();
            }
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

        /// <summary>
        /// Returns (alpha·p + q)/(alpha + 1) per axis; e.g. p.X = 100, q.X = 200, alpha = 3 gives
        /// (300 + 200)/4 = 125, and alpha = 0 returns q.
        /// </summary>
        private static Point WeightedAverage(Point p, Point q, double alpha)
        {
            return new Point((alpha * p.X + q.X) / (alpha + 1),
                             (alpha * p.Y + q.Y) / (alpha + 1));
        }
    }
}
