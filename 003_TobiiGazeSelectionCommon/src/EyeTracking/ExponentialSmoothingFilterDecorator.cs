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
			set { _alpha = Math.Min(1, Math.Max(0, value)); }
		}

		public double MedianWindowLength
		{
			get { return _medianFilter.WindowLengthInMilliseconds; }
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

			var alpha = Alpha;
			var currentCoordinate = new DiuPoint(
										medianCoordinate.X * alpha + _previousCoordinate.Coordinate.X * (1.0 - alpha),
										medianCoordinate.Y * alpha + _previousCoordinate.Coordinate.Y * (1.0 - alpha));
			var timestampedCoordinate = new TimestampedCoordinate(currentCoordinate, e.Timestamp);
			_previousCoordinate = timestampedCoordinate;

			LastCoordinate = timestampedCoordinate;
		}

		private const double DefaultAlpha = 0.6;
		private readonly MedianFilter _medianFilter;

		#region private members

		private double _alpha;

		/// <summary>
		/// This is initialized to point DiuPoint(0,0) due to we can't initialize it in the constructor. 
		/// It is temporary used before first scaled/adjusted points are calculated/set.
		/// </summary>
		private TimestampedCoordinate _previousCoordinate = new TimestampedCoordinate(new DiuPoint(), DateTime.MinValue);

		#endregion
	}
}
