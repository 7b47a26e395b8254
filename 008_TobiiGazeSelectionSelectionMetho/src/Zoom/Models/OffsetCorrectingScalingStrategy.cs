/*
 * Scales linearly about a fixed center, with factor = seconds since start * velocity + 1, and
 * computes a selection point that can be corrected for gaze drifting while it follows zoomed
 * content. StartScaling resets the interpolator, fixes the center and seeds the interpolator with
 * the start point. CalculateSelectionPoint then chooses between a corrected, an uncorrected and a
 * simple mapping, depending on what the interpolator reports.
 */
using System;
using ZalreRia.SharedComponents.Utilities;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Selection;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    public class OffsetCorrectingScalingStrategy : DisposableBase
    {
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly CoordinateInterpolator _coordinateInterpolator;
        private readonly OffsetCorrector _offsetCorrector;

        private DateTime _startTime;
        private double _scalingVelocity;
        private DiuPoint _scalingCenter;

        public OffsetCorrectingScalingStrategy(ICoordinateProvider coordinateProvider)
        {
            _coordinateProvider = coordinateProvider;
            // One start-point sample by default; a value of 0 adds none.
            StartPointWeight = 1;

            _coordinateInterpolator = new CoordinateInterpolator(coordinateProvider);
            _offsetCorrector = new OffsetCorrector(_coordinateInterpolator);
        }

        public int StartPointWeight { get; set; }

        public void StartScaling(DateTime currentTime, DiuPoint startPoint, double scalingVelocity, ScalingParameters lastScalingParameters)
        {
            _startTime = currentTime;
            // The center stays fixed for the whole run. CalculateSelectionPoint uses this copy
            // rather than the one passed to CalculateScaling.
            _scalingCenter = lastScalingParameters.ScalingCenter;
            _scalingVelocity = scalingVelocity;

            // Restarted before the start point is added below, so samples from an earlier run are
            // not mixed in.
            _coordinateInterpolator.RestartInterpolation();
            _coordinateInterpolator.IsTracking = true;

            // start offset correction with initial scalingFactor
            _offsetCorrector.InitializeCorrection(_startTime, 1);

			// adding the start point to the coordinate interpolator.
			// this makes the scaling center start from the touch point.
			for (int i = 0; i < StartPointWeight; i++)
			{
				// A higher weight adds more identical samples, all stamped with the start time.
				_coordinateInterpolator.AddCoordinate(_startTime, startPoint);
			}
        }

        public void StopScaling()
        {
            // Only tracking is switched off here; restarting happens in StartScaling.
            _coordinateInterpolator.IsTracking = false;
        }

        public ScalingParameters CalculateScaling(DateTime currentTime, ScalingParameters lastScaling)
        {
            var newScalingFactor = CalculateScalingFactor(currentTime);

            // We keep the scalingCenter constant when when using the OffsetCorrectingScalingStrategy.
            return new ScalingParameters(newScalingFactor, lastScaling.ScalingCenter);
        }

        public DiuPoint CalculateSelectionPoint()
        {
            var timestampedCoordinate = _coordinateProvider.LastCoordinate;
            
            var scalingFactor = CalculateScalingFactor(timestampedCoordinate.Timestamp);

            // Computed on every call, so it is the result whenever the interpolator does not
            // recommend correction.
            var coordinateWithoutCorrection = _offsetCorrector.GetCoordinateWithoutCorrection(timestampedCoordinate.Timestamp, scalingFactor, _scalingCenter);

            var correctedCoordinate = _coordinateInterpolator.RecommendsOffsetCorrection
                                          ? _offsetCorrector.GetCorrectedCoordinate(timestampedCoordinate.Timestamp, scalingFactor, _scalingCenter)
                                          : coordinateWithoutCorrection;

            // When smooth pursuit is not reliable, both results above are replaced by a direct
            // mapping of the raw latest gaze.
            if(!_coordinateInterpolator.SmoothPursuitCalculationIsReliable)
            {
                correctedCoordinate = SimpleCalculationOfSelectionPoint(timestampedCoordinate.Timestamp, timestampedCoordinate.Coordinate);
            }

            return correctedCoordinate;
        }

        protected override void Dispose(bool disposeManaged)
        {
            if(disposeManaged)
            {
                ((DisposableBase)_coordinateInterpolator).Dispose();
            }
        }

        private double CalculateScalingFactor(DateTime currentTime)
        {
            // Velocity 2 after 250 ms gives 0.25*2 + 1 = 1.5. The factor is 1 at the start time
            // and below 1 for earlier timestamps.
            var scalingFactor = (currentTime - _startTime).TotalMilliseconds/1000.0*_scalingVelocity + 1;
            return scalingFactor;
        }

        private DiuPoint SimpleCalculationOfSelectionPoint(DateTime currentTime, DiuPoint currentTarget)
        {
            var scalingFactor = CalculateScalingFactor(currentTime);
            // Inverts screen = center + factor*(content - center) for the raw gaze point.
            var selectionVector = (currentTarget - _scalingCenter) / scalingFactor;

            return _scalingCenter + selectionVector;
        }
    }
}
