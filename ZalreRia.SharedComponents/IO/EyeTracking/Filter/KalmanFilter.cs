using System;
using System.Windows;

namespace ZalreRia.SharedComponents.IO.EyeTracking.Filter
{
    /// <summary>
    /// Smooths a stream of gaze points, in pixels, with a constant-position Kalman filter per axis.
    /// Noise levels are set in degrees of visual angle through FilterContext. A jump larger than
    /// the saccade threshold restarts the filter at the new point, so the output follows a saccade
    /// at once instead of drifting after it.
    /// </summary>
    public class KalmanFilter
    {
        private const double MeasurementNoiseInDegrees = 0.5;
        private const double ProcessNoiseInDegrees = 0.1;
        private const double SaccadeThresholdInDegrees = 3;

        private bool _hasEstimate;
        private Point _estimate;
        private double _errorVariance;

        public Point HandleCoordinate(Point measurement)
        {
            var pixelsPerDegree = FilterContext.PixelsPerDegree;
            var measurementVariance = Math.Pow(MeasurementNoiseInDegrees * pixelsPerDegree, 2);
            var processVariance = Math.Pow(ProcessNoiseInDegrees * pixelsPerDegree, 2);

            if (!_hasEstimate || (measurement - _estimate).Length > SaccadeThresholdInDegrees * pixelsPerDegree)
            {
                _estimate = measurement;
                _errorVariance = measurementVariance;
                _hasEstimate = true;
                return _estimate;
            }

            _errorVariance += processVariance;
            var gain = _errorVariance / (_errorVariance + measurementVariance);
            _estimate = new Point(
                _estimate.X + gain * (measurement.X - _estimate.X),
                _estimate.Y + gain * (measurement.Y - _estimate.Y));
            _errorVariance *= 1 - gain;

            return _estimate;
        }
    }
}
