using System;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.EyeTracking
{
	/// <summary>
	/// This class measures the noise level from eye tracking data sampled at a constant rate.
	/// </summary>
	public class NoiseMeter
	{
		public double TimeWindowInMilliseconds
		{
			get { return _medianCalculator.TimeWindowInMilliseconds; }
			set { _medianCalculator.TimeWindowInMilliseconds = value; }
		}

		public NoiseMeter()
		{
			_medianCalculator = new MedianCalculator(TimeSpan.FromMilliseconds(DefaultTimeWindow));
		}

		public double MeasureTripleStandardDeviationOfDistance(TimestampedCoordinate coordinate)
		{
			double difference =
				coordinate.Coordinate.ToPixelPoint().ToPoint().DistanceTo(_previousCoordinate.Coordinate.ToPixelPoint().ToPoint());
			_previousCoordinate = coordinate;

			var ticks = coordinate.Timestamp - DateTime.MinValue;
			double medianDifference = _medianCalculator.Calculate(difference, ticks.TotalMilliseconds);

			// medianDifference is the median difference between two (x,y) pairs. We can assume that it is a distance and that it is distributed with mean = 0.0 and standard deviation S.
			// We know that median(|distance pair|) = S * 1.128, where so in order to determine the noise level we extract the standard deviation and triple it.
			var noiseLevel = medianDifference * 1.0 / 1.128 * 3.0;
			return noiseLevel;
		}

		private MedianCalculator _medianCalculator;
		private const int DefaultTimeWindow = 245;
		private TimestampedCoordinate _previousCoordinate = new TimestampedCoordinate(new DiuPoint(), DateTime.MinValue);
	}
}
