/*
 * Computes zoom scaling for when gaze leaves the working bounds. The factor grows linearly plus an
 * exponential term, and each frame the scaling center moves so the content under a predicted gaze
 * point stays under that point on screen. StartScaling must be called first to set the start time,
 * velocity and initial parameters. CalculateScaling then advances the center from frame to frame,
 * and CalculateSelectionPoint maps the latest gaze back through the current parameters. Every gaze
 * read goes through a moving-average wrapper that is created in the constructor and released in
 * Dispose.
 */
using System;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Selection;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    /// <summary>
    /// This is backup strategy that is used when user looks outside of working bounds.
    /// It sets scaling center point to latest known point using coordinate provider.
    /// </summary>
    public class MovingCenterScalingStrategy : DisposableBase
    {
        private readonly IZoomBounds _zoomBounds;
        private readonly SmoothSnapCalculator _smoothSnapCalculator;
        private readonly ICoordinateProvider _coordinateProvider;

        private DateTime _transformationStartTime;
        private double _scalingVelocity;
        private ScalingParameters _currentScalingParameters;
        /// <summary>
        /// Set by the first CalculateScalingFactor call after StartScaling, so the exponential term
        /// starts from zero when this strategy is first used, even if the transformation began
        /// earlier.
        /// </summary>
        private bool _exponentialScalingStartTimeSet;
        private DateTime _exponentialScalingStartTime;
        /// <summary>
        /// Gaze from the previous CalculateScaling call; its difference to the current gaze drives
        /// the overshoot prediction.
        /// </summary>
        private DiuPoint _previousCoordinate;

        public MovingCenterScalingStrategy(ICoordinateProvider coordinateProvider, IZoomBounds zoomBounds, SmoothSnapCalculator smoothSnapCalculator)
        {
            _zoomBounds = zoomBounds;
            _smoothSnapCalculator = smoothSnapCalculator;
            _coordinateProvider = new MovingAverageDecorator(coordinateProvider, 3);

            AccelerationConstant = 5;
            AccelerationExponent = 2;
            OvershootingFraction = 1;
        }

        public void StartScaling(DateTime currentTime, double scalingVelocity, ScalingParameters scalingParameters)
        {
            _currentScalingParameters = scalingParameters;
            _transformationStartTime = currentTime;
            _scalingVelocity = scalingVelocity;
            _exponentialScalingStartTimeSet = false;
            // Seeds the overshoot baseline, so the first CalculateScaling predicts from the
            // movement since start rather than from an unset point.
            _previousCoordinate = _coordinateProvider.LastCoordinate.Coordinate;
        }

        public ScalingParameters CalculateScaling(DateTime currentTime, ScalingParameters lastScaling)
        {
            var newScalingFactor = CalculateScalingFactor(currentTime);

            // predict where uses eyes will be (aka. overshooting)
            var actualCoordinate = _coordinateProvider.LastCoordinate.Coordinate;
            // With OvershootingFraction 1, gaze moving from 100 to 110 gives a vector of 20 and a
            // prediction of 120; with 0 the prediction is the actual gaze.
            var trackingVector = (actualCoordinate - _previousCoordinate) * (1.0 + OvershootingFraction);
            var predictedCoordinate = _previousCoordinate + trackingVector;
            var fixedCenter = _smoothSnapCalculator.AdjustScalingCenterToBounds(predictedCoordinate, _zoomBounds.WorkingBounds);

            // translate fixed center back to coordinates before applying new scaling
            var oldCenter = lastScaling.ScalingCenter + (fixedCenter - lastScaling.ScalingCenter) / lastScaling.ScalingFactor;

            // Updated after the prediction, so the next frame measures only the movement since
            // this one.
            _previousCoordinate = actualCoordinate;

            // calculate new center that will keep fixedCenter over gaze point
            double centerX;
            double centerY;

            // At a factor of exactly 1 the formula below would divide by zero, so the content
            // point itself is kept as the center.
            if (newScalingFactor <= 1)
            {
                centerX = oldCenter.X;
                centerY = oldCenter.Y;
            }
            else
            {
                // Solves fixed = c + f*(old - c) for c, so content point oldCenter appears at
                // fixedCenter: with fixed 200, old 180 and factor 2, c = (200 - 360)/(1 - 2) =
                // 160, and 160 + 2*(180 - 160) = 200.
                centerX = (fixedCenter.X - oldCenter.X * newScalingFactor) / (1 - newScalingFactor);
                centerY = (fixedCenter.Y - oldCenter.Y * newScalingFactor) / (1 - newScalingFactor);
            }

            var point = new DiuPoint(centerX, centerY);
            // Clamping to the working bounds takes priority over keeping fixedCenter exactly under
            // the gaze.
            point = RestrictToWorkingArea(point);

            _currentScalingParameters = new ScalingParameters(newScalingFactor, point);

            return _currentScalingParameters;
        }

        public DiuPoint CalculateSelectionPoint()
        {
            var timestampedCoordinate = _coordinateProvider.LastCoordinate;
            // Inverts screen = center + factor*(content - center), using the factor at the gaze
            // timestamp rather than the current time.
            var selectionVector = (timestampedCoordinate.Coordinate - _currentScalingParameters.ScalingCenter) /
                                  CalculateScalingFactor(timestampedCoordinate.Timestamp);

            return _currentScalingParameters.ScalingCenter + selectionVector;
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                ((IDisposable)_coordinateProvider).Dispose();
            }

            base.Dispose(disposeManaged);
        }

        /// <summary>
        /// Gets or sets the base of the exponential growth of the scaling factor.
        /// </summary>
        public double AccelerationConstant { get; set; }

        /// <summary>
        /// Gets or sets the multiplier of the elapsed time in the exponent.
        /// </summary>
        public double AccelerationExponent { get; set; }

        /// <summary>
        /// Gets or sets multiplier which is used to overshoot point we are looking at.
        /// </summary>
        public double OvershootingFraction { get; set; }

        /// <summary>
        /// Returns t1*v + 1 + v*(C^(E*t2) - 1), where t1 is seconds since the transformation
        /// started and t2 is seconds since this strategy's first factor calculation. With v 2, C 5,
        /// E 2, t1 0.6 and t2 0.1, this is 1.2 + 1 + 2*(5^0.2 - 1), about 2.96. At t2 = 0 it equals
        /// the linear factor t1*v + 1.
        /// </summary>
        private double CalculateScalingFactor(DateTime currentTime)
        {
            if (!_exponentialScalingStartTimeSet)
            {
                _exponentialScalingStartTime = currentTime;
                _exponentialScalingStartTimeSet = true;
            }

            var timeSinceTransformationStarted = (currentTime - _transformationStartTime).TotalMilliseconds / 1000;
            var timeSinceExponentialScalingStarted = (currentTime - _exponentialScalingStartTime).TotalMilliseconds / 1000;

            var scalingFactor = timeSinceTransformationStarted * _scalingVelocity + 1 + _scalingVelocity * (Math.Pow(AccelerationConstant, AccelerationExponent * timeSinceExponentialScalingStarted) - 1);

            return scalingFactor;
        }

        /// <summary>
        /// Clamps each axis separately, so a point outside ends up on the nearest edge or corner.
        /// </summary>
        private DiuPoint RestrictToWorkingArea(DiuPoint point)
        {
            var x = point.X;
            var y = point.Y;

            x = Math.Max(_zoomBounds.WorkingBounds.Left, x);
            x = Math.Min(_zoomBounds.WorkingBounds.Right, x);
            y = Math.Max(_zoomBounds.WorkingBounds.Top, y);
            y = Math.Min(_zoomBounds.WorkingBounds.Bottom, y);

            return new DiuPoint(x, y);
        }
    }
}
