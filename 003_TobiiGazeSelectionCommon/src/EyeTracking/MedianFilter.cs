/*
 * Median-filters a coordinate by running separate time-window median calculators on X and Y, so
 * the result may combine an X and a Y from different samples. Timestamps are converted to
 * milliseconds since DateTime.MinValue, the time base both calculators measure their windows in.
 */
using System;

namespace Tobii.GazeSelection.Common.EyeTracking
{
	public class MedianFilter
	{
		private readonly MedianCalculator _medianCalculatorX;
		private readonly MedianCalculator _medianCalculatorY;
		private double _windowLengthInMilliseconds = 105.0;

		public MedianFilter()
		{
			_medianCalculatorX = new MedianCalculator(TimeSpan.FromMilliseconds(_windowLengthInMilliseconds));
			_medianCalculatorY = new MedianCalculator(TimeSpan.FromMilliseconds(_windowLengthInMilliseconds));
		}

		public double WindowLengthInMilliseconds
		{
			get { return _windowLengthInMilliseconds;  }
			set
			{
				_windowLengthInMilliseconds = value;
				// Both calculators always share one window length.
				_medianCalculatorX.TimeWindowInMilliseconds = _windowLengthInMilliseconds;
				_medianCalculatorY.TimeWindowInMilliseconds = _windowLengthInMilliseconds;
			}
		}

		public TimestampedCoordinate FilterCoordinate(TimestampedCoordinate coordinate)
		{
			// A window of zero or less turns filtering off and returns the input unchanged,
			// without feeding the calculators.
			if(_windowLengthInMilliseconds <= 0)
			{
				return coordinate;
			}
			var ticks = coordinate.Timestamp - DateTime.MinValue;
			var x = _medianCalculatorX.Calculate(coordinate.Coordinate.X, ticks.TotalMilliseconds);
			var y = _medianCalculatorY.Calculate(coordinate.Coordinate.Y, ticks.TotalMilliseconds);
			return new TimestampedCoordinate(new ZalreRia.SharedComponents.DisplayAreaHandling.DiuPoint(x, y), coordinate.Timestamp);
		}
	}
}
