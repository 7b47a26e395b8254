/*
 * Computes, over time, how far a zoom window is magnified and which point it is centred on, and
 * maps a gaze coordinate back through that zoom to the point it selects. PrepareTransformation
 * must run first, since it creates the scaling-factor cache and the window midpoint;
 * StartTransformation then records the start time, and StopTransformation only clears the started
 * flag. The factor grows linearly with elapsed seconds, while the centre pans step by step in the
 * direction of the latest coordinate relative to the window midpoint, more slowly as magnification
 * rises, and is clamped to the zoom window.
 */
using System;
using System.Collections.Generic;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Selection;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    public class ContinuousPanningTransformation : ITransformationCalculator
    {
        private readonly IZoomBounds _bounds;
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly IDateTimeProvider _dateTimeProvider;

        /// <summary>
        /// Midpoint of the zoom window, taken by PrepareTransformation; the pan target restarts
        /// here and every pan direction is measured from it.
        /// </summary>
        private DiuPoint _initialTransformationCenter;
        private DateTime _transformationStartTime;
        private bool _transformationIsStarted;
        /// <summary>
        /// Factor per timestamp, seeded with 1 at the start time and filled by GetScalingFactor, so
        /// repeated lookups for one timestamp return the stored value; entries are never removed.
        /// </summary>
        private Dictionary<DateTime, double> _scalingFactorCache;
        /// <summary>
        /// Current scaling centre, moved incrementally by GetScalingCenter and kept inside the zoom
        /// window.
        /// </summary>
        private DiuPoint _panningTransformationTarget;
        /// <summary>
        /// Timestamp of the last applied pan step; the time elapsed since it sets the size of the
        /// next step.
        /// </summary>
        private DateTime _lastPanningCalculationTime;

        public ContinuousPanningTransformation(
            IZoomBounds bounds,
            ICoordinateProvider coordinateProvider,
            IDateTimeProvider dateTimeProvider)
        {
            _bounds = bounds;
            _coordinateProvider = coordinateProvider;
            _dateTimeProvider = dateTimeProvider;

            // Sensible default values:
            ScalingVelocity = 1;
            // Divisor of each pan step: larger values pan more slowly, and 0 skips the division.
            PanningSmoothness = 170;
        }

        public double PanningSmoothness { get; set; }

        public double ScalingVelocity { get; set; }

        private DiuPoint CurrentTarget
        {
            get { return _coordinateProvider.LastCoordinate.Coordinate; }
        }

        private DateTime CurrentTime
        {
            get { return _dateTimeProvider.CurrentTime; }
        }

        public void PrepareTransformation(DiuPoint startPoint)
        {
            _scalingFactorCache = new Dictionary<DateTime, double>();

            // Set the transformation center to the middle of the zoom window area.
            _initialTransformationCenter = new DiuPoint(
                _bounds.ZoomWindowBounds.Left + (_bounds.ZoomWindowBounds.Width / 2),
                _bounds.ZoomWindowBounds.Top + (_bounds.ZoomWindowBounds.Height / 2));
        }

        public void StartTransformation()
        {
            if (_transformationIsStarted) throw new InvalidOperationException("Transformation has already been started.");

            // Needs a prior PrepareTransformation, because the cache written below is created
            // there and is null before it.
            _transformationStartTime = CurrentTime;
            _lastPanningCalculationTime = _transformationStartTime;

            // Add the start values to the cache.
            _scalingFactorCache.Add(_transformationStartTime, 1);
            _panningTransformationTarget = _initialTransformationCenter;

            _transformationIsStarted = true;
        }

        public void StopTransformation()
        {
            if (!_transformationIsStarted) throw new InvalidOperationException("Cannot stop a transformation that has not been started.");

            _transformationIsStarted = false;
        }

        public double CalculateScalingFactor()
        {
            if (!_transformationIsStarted) throw new InvalidOperationException("No transformation has been set up.");

            var currentTime = CurrentTime;
            return GetScalingFactor(currentTime);
        }

        public DiuPoint CalculateScalingCenter()
        {
            if (!_transformationIsStarted) throw new InvalidOperationException("No transformation has been set up.");
            // Goes through CalculateScaling, so each call also advances the pan state by the time
            // elapsed since the previous pan step.
            return CalculateScaling().ScalingCenter;
        }

        public ScalingParameters CalculateScaling()
        {
            // Time and target are read once so the factor and the centre describe the same
            // instant.
            var currentTime = CurrentTime;
            var currentTarget = CurrentTarget;

            return new ScalingParameters(
                GetScalingFactor(currentTime),
                GetScalingCenter(currentTime, currentTarget));
        }

        public DiuPoint CalculateSelectionPoint()
        {
            var currentTime = CurrentTime;
            var currentTarget = CurrentTarget;

            var scalingFactor = GetScalingFactor(currentTime);
            var scalingCenter = GetScalingCenter(currentTime, currentTarget);
            // Undoes the zoom by dividing the offset from the centre by the factor. Example:
            // centre (400,300), target (420,300) and factor 2 give (410,300). This call also
            // advances the pan state.
            return scalingCenter + ((currentTarget - scalingCenter) / scalingFactor);
        }

        private void AdjustTransformationTargetToBounds()
        {
            // Each axis is clamped on its own to the zoom window's edges, so the centre can sit on
            // a border but not beyond it.
            if (_panningTransformationTarget.X > _bounds.ZoomWindowBounds.Right)
            {
                _panningTransformationTarget.X = _bounds.ZoomWindowBounds.Right;
            }
            else if (_panningTransformationTarget.X < _bounds.ZoomWindowBounds.Left)
            {
                _panningTransformationTarget.X = _bounds.ZoomWindowBounds.Left;
            }

            if (_panningTransformationTarget.Y > _bounds.ZoomWindowBounds.Bottom)
            {
                _panningTransformationTarget.Y = _bounds.ZoomWindowBounds.Bottom;
            }
            else if (_panningTransformationTarget.Y < _bounds.ZoomWindowBounds.Top)
            {
                _panningTransformationTarget.Y = _bounds.ZoomWindowBounds.Top;
            }
        }

        private DiuVector GetMovementVector(double scaleFactor, double durationSinceLastCalculation, DiuVector targetVector)
        {
            // The step grows with elapsed milliseconds and shrinks with factor^1.2. Example:
            // vector (100,0), 17 ms, factor 1 and smoothness 170 give (10,0); at factor 2 the
            // divisor is about 2.30, giving about (4.35,0).
            double x = targetVector.X * durationSinceLastCalculation / Math.Pow(scaleFactor, 1.2);
            double y = targetVector.Y * durationSinceLastCalculation / Math.Pow(scaleFactor, 1.2);

            if (PanningSmoothness != 0)
            {
                x /= PanningSmoothness;
                y /= PanningSmoothness;
            }

            return new DiuVector(x, y);
        }

        private DiuPoint GetScalingCenter(DateTime currentTime, DiuPoint target)
        {
            if (currentTime < _transformationStartTime)
            {
                throw new ArgumentException("Time cannot be less than the setup time.");
            }
            if (currentTime == _transformationStartTime)
            {
                // At the start instant the center stays at the middle of the zoom window.
                _panningTransformationTarget = _initialTransformationCenter;
            }
            else
            {
                // Measured from the last applied step, so two calls at the same instant move the
                // centre only once.
                var duration = currentTime.Subtract(_lastPanningCalculationTime).TotalMilliseconds;
                // Direction and strength come from the target's offset from the window midpoint,
                // not from the current centre, so panning continues as long as the target stays
                // off the midpoint.
                var targetVector = target - _initialTransformationCenter;
                var scalingFactor = GetScalingFactor(currentTime);
                // With a factor of 0 no step is taken and the last step time is kept, so the
                // elapsed time carries over to the next call.
                if (scalingFactor != 0)
                {
                    var movementVector = GetMovementVector(scalingFactor, duration, targetVector);
                    _panningTransformationTarget += movementVector;
                    _lastPanningCalculationTime = currentTime;
                }
                AdjustTransformationTargetToBounds();
            }
            return _panningTransformationTarget;
        }

        private double GetScalingFactor(DateTime currentTime)
        {
            if (currentTime < _transformationStartTime)
            {
                throw new ArgumentException("Time cannot be less than the setup time.");
            }
            if (_scalingFactorCache.ContainsKey(currentTime))
            {
                return _scalingFactorCache[currentTime];
            }
            // Example: ScalingVelocity 1 and 2500 ms since the start give 1 × 2.5 + 1 = 3.5; at
            // the start instant the factor is 1.
            var totalTime = currentTime.Subtract(_transformationStartTime).TotalMilliseconds / 1000;
            double factor = (ScalingVelocity * totalTime) + 1;
            _scalingFactorCache.Add(currentTime, factor);
            return factor;
        }
    }
}
