/*
 * Decides once per zoom whether scaling should switch strategy because gaze is heading out of the
 * zoom window. StartEvaluation subscribes to coordinate changes and records gaze that arrives
 * between UserReactionTimeout and DurationToEvaluation after start. IsMovingOutOfBounds reports
 * false until DurationToEvaluation has passed. It then averages the recorded gaze, extrapolates
 * where gaze would be at the end of ScalingDuration, and tests that point against the zoom window
 * shrunk by DeflationFactor. StopEvaluation removes the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Selection;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    public class ScalingStrategyEvaluator
    {
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly IZoomBounds _bounds;
        private readonly SmoothSnapCalculator _smoothSnapCalculator;
        /// <summary>
        /// Holds gaze samples from the reaction window only; cleared on each StartEvaluation.
        /// </summary>
        private readonly List<Point> _buffer = new List<Point>();

        private DateTime _startTime;
        private bool _evaluationDone;
        /// <summary>
        /// Holds the answer once evaluation is done, so later calls return it without
        /// recalculating.
        /// </summary>
        private bool _cachedResult;
        private DiuPoint _startPoint;

        public ScalingStrategyEvaluator(ICoordinateProvider coordinateProvider, IDateTimeProvider dateTimeProvider, IZoomBounds bounds, SmoothSnapCalculator smoothSnapCalculator)
        {
            DurationToEvaluation = 500;
            UserReactionTimeout = 300;

            if(coordinateProvider == null)
            {
                throw new ArgumentNullException("coordinateProvider");
            }

            if (dateTimeProvider == null)
            {
                throw new ArgumentNullException("dateTimeProvider");
            }

            if(bounds == null)
            {
                throw new ArgumentNullException("bounds");
            }

            if (smoothSnapCalculator == null)
            {
                throw new ArgumentNullException("smoothSnapCalculator");
            }

            _coordinateProvider = coordinateProvider;
            _dateTimeProvider = dateTimeProvider;
            _bounds = bounds;
            _smoothSnapCalculator = smoothSnapCalculator;

            ScalingVelocity = 2.0;
            ScalingDuration = TimeSpan.FromSeconds(1);
            DeflationFactor = 0.1;
            UserReactionTimeout = 300;
            DurationToEvaluation = 500;
        }

        public TimeSpan ScalingDuration { get; set; }

        public double DeflationFactor { get; set; }

        public int UserReactionTimeout { get; set; }

        public int DurationToEvaluation { get; set; }

        public double ScalingVelocity { get; set; }

        public void StartEvaluation(DiuPoint startPoint)
        {
            _evaluationDone = false;
            _startPoint = startPoint;
            _buffer.Clear();
            _startTime = _dateTimeProvider.CurrentTime;

            // StopEvaluation must come before the next StartEvaluation, or the handler is
            // subscribed twice.
            _coordinateProvider.CoordinateChanged += CoordinateChangedHandler;
        }

        public void StopEvaluation()
        {
            _coordinateProvider.CoordinateChanged -= CoordinateChangedHandler;
        }

        /// <summary>
        /// This function is used to validate if zooming should be continued or is there a need to change zooming criteria.
        /// User can trigger this function few times before evaluation duration is passed.
        /// Note that during evaluation phase user can mess up zooming up to 66% of remaining scaling factor since average point is calculated and we don't do any strategy switching
        /// right away if tracking is lost.
        /// </summary>
        /// <returns>True if user is looking outisde of working bounds</returns>
        public bool IsMovingOutOfBounds()
        {
            if (_evaluationDone)
            {
                return _cachedResult;
            }

            // Reset on every call until evaluation completes, so every call before
            // DurationToEvaluation reports false.
            _cachedResult = false;
            var timeFromStart = _dateTimeProvider.CurrentTime - _startTime;

            if (timeFromStart >= TimeSpan.FromMilliseconds(DurationToEvaluation))
            {
                // With no samples after the duration, the result is true but evaluation is not
                // marked done. As time moves forward no later sample can be recorded, so later
                // calls keep returning true.
                if (_buffer.Count < 1)
                {
                    _cachedResult = true;
                }
                else
                {
                    // Marked done only when samples exist, so the cached result is fixed from here
                    // on.
                    _evaluationDone = true;
                    var averageX = _buffer.Average((point) => point.X);
                    var averageY = _buffer.Average((point) => point.Y);

                    var averageCoordinate = new DiuPoint(averageX, averageY);

                    var coordinatesIfCallibrationLine =
                        (averageCoordinate - _startPoint) * 1.5; // 1.5 is based on median looking angle in callibration

                    // TimeSpan.TotalSeconds includes the fractional part, so 0.5 s gives a
                    // factor of 2.
                    var estimatedScalingFactorAfterEvaluation = timeFromStart.TotalSeconds * ScalingVelocity + 1;
                    // With a velocity of 2 and the default one-second duration this is 3.
                    var estimatedScalingFactorAfterScaling = ScalingDuration.TotalSeconds * ScalingVelocity + 1;

                    var vectorEstimatedAfterEvaluation = coordinatesIfCallibrationLine / estimatedScalingFactorAfterEvaluation;

                    var vectorEstimatedAfterScaling = vectorEstimatedAfterEvaluation * estimatedScalingFactorAfterScaling;

                    // Example: a start point of 100 and an average of 120 give 30. After
                    // evaluation this is 30/2 = 15, and after scaling 15*3 = 45, so the estimate
                    // is 100 + 45 + 15 = 160.
                    var estimatedPositionAfterScaling = _startPoint + vectorEstimatedAfterScaling + vectorEstimatedAfterEvaluation;

                    // The test uses the zoom window, but the deflated corners are snapped against
                    // the working bounds.
                    var window = _bounds.ZoomWindowBounds;
                    var deflatedBounds = CalculateDeflatedBounds(window);

		            _cachedResult = !deflatedBounds.Contains(estimatedPositionAfterScaling.AsPoint());
                }
            }

            return _cachedResult;
        }

        private Rect CalculateDeflatedBounds(Rect window)
        {
            // For a window 1000 wide starting at 0, a factor of 0.1 gives left 100 and right 900;
            // the vertical edges work the same way.
            var left = window.Left + window.Width * DeflationFactor;
            var top = window.Top + window.Height * DeflationFactor;
            var right = window.Right - window.Width * DeflationFactor;
            var bottom = window.Bottom - window.Height * DeflationFactor;

            var newTopLeft = _smoothSnapCalculator.AdjustScalingCenterToBounds(new DiuPoint(left, top), _bounds.WorkingBounds);
            var newBottomRight = _smoothSnapCalculator.AdjustScalingCenterToBounds(new DiuPoint(right, bottom), _bounds.WorkingBounds);

	        // The rectangle spans the two snapped corners, so its size follows the snapping as
	        // well as the deflation.
	        return new Rect(newTopLeft.AsPoint(), newBottomRight.AsPoint());
        }

        private void CoordinateChangedHandler(object sender, CoordinateChangedEventArgs e)
        {
            // Timing uses the current clock rather than the coordinate's timestamp. With the
            // defaults, only gaze from 300 ms up to but not including 500 ms is kept.
            var eventTimeFromStart = _dateTimeProvider.CurrentTime - _startTime;

            if (eventTimeFromStart >= TimeSpan.FromMilliseconds(UserReactionTimeout)
                && eventTimeFromStart < TimeSpan.FromMilliseconds(DurationToEvaluation))
            {
                _buffer.Add(e.Coordinate.AsPoint());
            }
        }
    }
}
