/*
 * Smooths each gaze sample in two stages: a time-window median filter per axis removes spikes,
 * then the median is blended with the previous output as alpha × new + (1 − alpha) × previous.
 * Each output is kept as the next previous value and published through LastCoordinate. Subclasses
 * can change Alpha and MedianWindowLength between samples.
 */
using System;
using System.Linq;
using Tobii.GazeSelection.Common.Selection;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.EyeTracking
{
	public class ExponentialSmoothingFilterDecorator : CoordinateProviderDecorator
	{
		public double Alpha
		{
			get { return _alpha; }
			// Out-of-range values are clamped: 1.5 becomes 1, meaning no smoothing, and -0.2
			// becomes 0, which freezes the output at the previous value.
			set { _alpha = Math.Min(1, Math.Max(0, value)); }
		}

		public double MedianWindowLength
		{
			get { return _medianFilter.WindowLengthInMilliseconds; }
			// Changes the window of both per-axis median calculators at once.
			set { _medianFilter.WindowLengthInMilliseconds = value; }
		}

		public ExponentialSmoothingFilterDecorator(ICoordinateProvider decoratedProvider) : base(decoratedProvider)
		{
			_medianFilter = new MedianFilter();
			this.Alpha = DefaultAlpha;
		}

		protected override void CoordinateChangedHandler(object sender, CoordinateChangedEventArgs e)
		{
			DiuPoint medianCoordinate = _medianFilter.FilterCoordinate(new TimestampedCoordinate(e.Coordinate, e.Timestamp)).Coordinate;

			var alpha = _hasPreviousCoordinate ? Alpha : 1.0;
			// With alpha 0.6, previous X 100 and median X 200, the output X is 0.6 × 200 + 0.4 ×
			// 100 = 160.
			var currentCoordinate = new DiuPoint(
										medianCoordinate.X * alpha + _previousCoordinate.Coordinate.X * (1.0 - alpha),
										medianCoordinate.Y * alpha + _previousCoordinate.Coordinate.Y * (1.0 - alpha));
			var timestampedCoordinate = new TimestampedCoordinate(currentCoordinate, e.Timestamp);
			_previousCoordinate = timestampedCoordinate;
			_hasPreviousCoordinate = true;

			LastCoordinate = timestampedCoordinate;
		}

		private const double DefaultAlpha = 0.6;
		private readonly MedianFilter _medianFilter;

		#region private members

		private double _alpha;

		private bool _hasPreviousCoordinate;

		/// <summary>
		/// This is initialized to point DiuPoint(0,0) due to we can't initialize it in the constructor. 
		/// It is not blended into the first point, which is taken as it is.
		/// </summary>
		private TimestampedCoordinate _previousCoordinate = new TimestampedCoordinate(new DiuPoint(), DateTime.MinValue);

		#endregion
	}
}
