/*
 * Drives a drag or dwell zoom by combining two scaling strategies with an evaluator that chooses
 * between them. The expected order is PrepareTransformation (start point and snapped center at
 * factor 1), StartTransformation, repeated CalculateScaling and CalculateSelectionPoint, then
 * StopTransformation. The offset-correcting strategy, which keeps the center fixed, runs until the
 * evaluator reports that gaze is heading out of bounds or the injected trigger fires. After that,
 * the moving-center strategy runs for the rest of that transformation. Each result is stored in
 * _lastScaling and fed into the next calculation.
 */
using System;
using ZalreRia.SharedComponents.Utilities;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    /// <summary>
    /// Calculates scaling when drag/dwell zooming.
    /// </summary>
	public class OffsetAdjustingTransformation : DisposableBase, ITransformationCalculator
    {
        private readonly IZoomBounds _zoomBounds;
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly SmoothSnapCalculator _smoothSnapCalculator;
        private readonly ManualTrigger _changeStrategyTrigger;

        private readonly ScalingStrategyEvaluator _strategyEvaluator;
        private readonly MovingCenterScalingStrategy _movingCenterStrategy;
        private readonly OffsetCorrectingScalingStrategy _offsetCorrectingStrategy;
        private bool _isStarted;

        private DateTime _transformationStartTime;
        private ScalingParameters _lastScaling;
        private DiuPoint _startPoint;
        private bool _isPrepared;
        /// <summary>
        /// Set by the trigger handler and cleared only by StartTransformation, so a trigger forces
        /// the moving-center strategy until the next start.
        /// </summary>
        private bool _shouldUseMovingCenterStrategy;

        public OffsetAdjustingTransformation(IZoomBounds zoomBounds,ICoordinateProvider coordinateProvider, IDateTimeProvider dateTimeProvider, SmoothSnapCalculator smoothSnapCalculator, ManualTrigger changeStrategyTrigger)
        {
	        if (zoomBounds == null)
	        {
		        throw new ArgumentNullException("zoomBounds");
	        }

	        if (coordinateProvider == null)
	        {
                throw new ArgumentNullException("coordinateProvider");
            }

	        if (dateTimeProvider == null)
	        {
                throw new ArgumentNullException("dateTimeProvider");
            }

            if (smoothSnapCalculator == null)
            {
                throw new ArgumentNullException("smoothSnapCalculator");
            }

	        if (changeStrategyTrigger == null)
	        {
                throw new ArgumentNullException("changeStrategyTrigger");
            }

            _zoomBounds = zoomBounds;
	        _coordinateProvider = coordinateProvider;
	        _dateTimeProvider = dateTimeProvider;
            _smoothSnapCalculator = smoothSnapCalculator;
            _changeStrategyTrigger = changeStrategyTrigger;

            _strategyEvaluator = new ScalingStrategyEvaluator(_coordinateProvider, dateTimeProvider, _zoomBounds, _smoothSnapCalculator);
            _movingCenterStrategy = new MovingCenterScalingStrategy(_coordinateProvider, zoomBounds, _smoothSnapCalculator);
            _offsetCorrectingStrategy = new OffsetCorrectingScalingStrategy(_coordinateProvider);

            CornerVelocityMultiplier = 1.0;

            // The handler is removed again in Dispose.
            _changeStrategyTrigger.Triggered += OnChangeStrategyTrigger;
        }

	    /// <summary>
        /// Gets or sets the scaling velocity.
        /// </summary>
        /// <value>The scaling velocity.</value>
        public double ScalingVelocity
        {
            get { return _strategyEvaluator.ScalingVelocity; }
            set { _strategyEvaluator.ScalingVelocity = value; }
        }

        /// <summary>
        /// Gets or sets duration of the scaling process.
        /// </summary>
        /// <value>The time duration.</value>
        public TimeSpan ScalingDuration
        {
            get { return _strategyEvaluator.ScalingDuration; }
            set { _strategyEvaluator.ScalingDuration = value; }
        }

        /// <summary>
        /// Gets or sets the screen border margin factor.
        /// </summary>
        /// <value>The screen border margin.</value>
        public double OutOfBoundsMarginFactor
        {
            get { return _strategyEvaluator.DeflationFactor; }
            set
            {
                // Clamped to 0..1, so 1.4 becomes 1 and -0.2 becomes 0 before it reaches the
                // evaluator's DeflationFactor.
                var val = Math.Max(0.0, value);
                val = Math.Min(1.0, val);
                _strategyEvaluator.DeflationFactor = val;
            }
        }

        public double OvershootingFraction
        {
            get { return _movingCenterStrategy.OvershootingFraction; }
            set { _movingCenterStrategy.OvershootingFraction = value; }
        }

        public int UserReactionTimeoutInMilliseconds
        {
            get { return _strategyEvaluator.UserReactionTimeout; }
            set { _strategyEvaluator.UserReactionTimeout = value; }
        }

        public int TimeToEvaluationInMilliseconds
        {
            get { return _strategyEvaluator.DurationToEvaluation; }
            set { _strategyEvaluator.DurationToEvaluation = value; }
        }

        public int StartPointWeight
        {
            get { return _offsetCorrectingStrategy.StartPointWeight; }
            set { _offsetCorrectingStrategy.StartPointWeight = value; }
        }

        public double ScalingAccelerationConstant
        {
            get { return _movingCenterStrategy.AccelerationConstant; }
            set { _movingCenterStrategy.AccelerationConstant = value; }
        }

        public double ScalingAccelerationExponent
        {
            get { return _movingCenterStrategy.AccelerationExponent; }
            set { _movingCenterStrategy.AccelerationExponent = value; }
        }

        /// <summary>
        /// Multiplies the scaling velocity when the snapped start center differs from the start
        /// point; the default of 1 leaves the velocity unchanged.
        /// </summary>
        public double CornerVelocityMultiplier { get; set; }

        private DateTime CurrentTime
        {
            get { return _dateTimeProvider.CurrentTime; }
        }

		public void PrepareTransformation(DiuPoint startPoint)
        {
            _isPrepared = true;
            _startPoint = startPoint;

            // Near the working-bounds edges, smooth snapping moves the center. StartTransformation
            // detects this by comparing the center with the start point.
            var centerAdjustedAccordingToSmoothSnap = _smoothSnapCalculator.AdjustScalingCenterToBounds(startPoint, _zoomBounds.WorkingBounds);
            _lastScaling = new ScalingParameters(1, centerAdjustedAccordingToSmoothSnap);
        }

		public void StartTransformation()
        {
            // Only one transformation may run at a time; StopTransformation clears this flag.
            if(_isStarted)
            {
                throw new InvalidOperationException("Transformation already started, cannot start.");
            }

            _strategyEvaluator.StartEvaluation(_startPoint);

            var scalingVelocity = ScalingVelocity;

            // True when smooth snapping moved the center. With a multiplier of 1.5, a velocity of
            // 2 becomes 3 for both strategies.
            if (_lastScaling.ScalingCenter != _startPoint)
            {
                scalingVelocity *= CornerVelocityMultiplier;
            }

            _isStarted = true;
			// Both strategies get this same start time, so the moving-center strategy's linear
			// term continues the offset-correcting factor at the moment of switching.
			_transformationStartTime = CurrentTime;

            _offsetCorrectingStrategy.StartScaling(_transformationStartTime, _startPoint, scalingVelocity, _lastScaling);
            _movingCenterStrategy.StartScaling(_transformationStartTime, scalingVelocity, _lastScaling);

            // Each run starts with the offset-correcting strategy; a trigger from an earlier run
            // does not carry over.
            _shouldUseMovingCenterStrategy = false;
        }

        public void StopTransformation()
        {
            // Stops the interpolator's tracking and unsubscribes the evaluator. _lastScaling is
            // kept, so CalculateScaling afterwards keeps returning the final scaling.
            _offsetCorrectingStrategy.StopScaling();
            _strategyEvaluator.StopEvaluation();

            _isStarted = false;
        }

		public ScalingParameters CalculateScaling()
        {
            if(!_isPrepared)
            {
                throw new InvalidOperationException("Transformation has not been prepared, cannot calculate scaling.");
            }

		    // Before any start this is the factor-1 scaling from PrepareTransformation; after a
		    // stop it is the last computed scaling.
		    if (!_isStarted)
            {
                // make discrete zoom animation: return last scaling
                return _lastScaling;
            }

            var currentTime = CurrentTime;
            // Both conditions are checked on every call. As long as time moves forward, the
            // evaluator's answer does not turn back to false, so the switch happens at most once
            // per run.
            if (_strategyEvaluator.IsMovingOutOfBounds() || _shouldUseMovingCenterStrategy)
            {
                _lastScaling = _movingCenterStrategy.CalculateScaling(currentTime, _lastScaling);
            }
            else
            {
                _lastScaling = _offsetCorrectingStrategy.CalculateScaling(currentTime, _lastScaling);
            }

            return _lastScaling;
        }

        public DiuPoint CalculateSelectionPoint()
        {
            if(!_isStarted)
            {
                throw new InvalidOperationException("Tranformation not started, can't calculate selection point.");
            }

            // Uses the same choice as CalculateScaling, so the selection point is mapped by the
            // strategy that produced the visible scaling.
            if (_strategyEvaluator.IsMovingOutOfBounds() || _shouldUseMovingCenterStrategy)
            {
                return _movingCenterStrategy.CalculateSelectionPoint();
            }
            else
            {
                return _offsetCorrectingStrategy.CalculateSelectionPoint();
            }
        }

        protected override void Dispose(bool disposeManaged)
        {
            if(disposeManaged)
            {
                // Both strategies are created by this object in its constructor, so it disposes
                // them here.
                _offsetCorrectingStrategy.Dispose();
                _movingCenterStrategy.Dispose();
                _changeStrategyTrigger.Triggered -= OnChangeStrategyTrigger;
            }
        }

        private void OnChangeStrategyTrigger(object sender, TriggeredEventArgs e)
        {
            _shouldUseMovingCenterStrategy = true;
        }
	}
}
