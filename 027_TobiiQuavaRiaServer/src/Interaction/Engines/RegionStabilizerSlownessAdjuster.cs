/*
 * Turns each gaze sample into a recommended stabilizer slowness. The normalized gaze point is
 * scaled by ScreenSize, its noise is measured by a NoiseMeter, and the noise is mapped linearly
 * from the low and high thresholds onto LowNoiseSlowness through HighNoiseSlowness, clamped at
 * both ends.
 */
using Tobii.QuavaRia.Common;
using System;
using System.Linq;
using System.Windows;

namespace Tobii.QuavaRia.Server.Interaction.Engines
{
    public class RegionStabilizerSlownessAdjuster
    {
        private readonly NoiseMeter _noiseMeter;

        public RegionStabilizerSlownessAdjuster()
        {
            _noiseMeter = new NoiseMeter();
            LowNoiseSlowness = 30;
            HighNoiseSlowness = 70;
            LowNoiseThresholdInMillimeters = 15.7;
            HighNoiseThresholdInMillimeters = 31.4;
            // An empty size maps every point to (0,0), so noise stays at zero and the result is
            // LowNoiseSlowness until ScreenSize is set.
            ScreenSize = new Size();
        }

        public double LowNoiseSlowness
        {
            get; set;
        }

        public double HighNoiseSlowness
        {
            get; set;
        }

        public double TimeWindowInMilliseconds
        {
            get
            {
                return _noiseMeter.TimeWindowInMilliseconds;
            }
            set
            {
                _noiseMeter.TimeWindowInMilliseconds = value;
            }
        }

        public Size ScreenSize
        {
            get; set;
        }

        public double LowNoiseThresholdInMillimeters
        {
            get; set;
        }

        public double HighNoiseThresholdInMillimeters
        {
            get; set;
        }

        public double GetRecommendedSlowness(IGazeDataItem coordinate)
        {
            var point = new Point(coordinate.ScreenGazePoint.X*ScreenSize.Width, coordinate.ScreenGazePoint.Y*ScreenSize.Height);
            // Convert from micro seconds to mili seconds before submitting to calculator
            double noise = _noiseMeter.MeasureTripleStandardDeviationOfDistance(point,
                ((double)coordinate.Timestamp)/1000);

            return SlownessFromNoise(noise);
        }

        private double SlownessFromNoise(double noise)
        {
            double interpolation = (noise - LowNoiseThresholdInMillimeters) /
                (HighNoiseThresholdInMillimeters - LowNoiseThresholdInMillimeters);
            // Noise at or below the low threshold yields LowNoiseSlowness, and noise at or above
            // the high threshold yields HighNoiseSlowness.
            interpolation = interpolation < 0 ? 0 : interpolation > 1 ? 1 : interpolation;

            // With the defaults, noise 23.55 gives interpolation 0.5, and 30 - 0.5 * (30 - 70) =
            // 50.
            return LowNoiseSlowness - interpolation*(LowNoiseSlowness - HighNoiseSlowness);
        }
    }
}
