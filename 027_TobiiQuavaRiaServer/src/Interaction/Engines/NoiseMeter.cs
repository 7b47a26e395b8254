/*
 * Estimates gaze noise as the median of distances between consecutive points over a 245 ms window
 * by default, scaled into a triple-sigma value.
 */
using Tobii.QuavaRia.Utilities;
using System;
using System.Windows;

namespace Tobii.QuavaRia.Server.Interaction.Engines
{
    public class NoiseMeter
    {
        private readonly MedianCalculator _medianCalculator;

        private Point _previousCoordinate;

        public NoiseMeter()
        {
            _medianCalculator = new MedianCalculator(TimeSpan.FromMilliseconds(245));
        }

        public double TimeWindowInMilliseconds
        {
            get
            {
                return _medianCalculator.TimeWindowInMilliseconds;
            }
            set
            {
                _medianCalculator.TimeWindowInMilliseconds = value;
            }
        }

        public double MeasureTripleStandardDeviationOfDistance(Point coordinate,
            double timestampMs)
        {
            // The first call measures from the default Point, (0,0).
            double dist = coordinate.DistanceTo(_previousCoordinate);
            _previousCoordinate = coordinate;

            // A median distance of 10 gives 10 / 1.128 * 3, about 26.6.
            double tripleSigma = _medianCalculator.Calculate(dist, timestampMs) * 1.0 / 1.128 * 3.0;

            return tripleSigma;
        }
    }
}
