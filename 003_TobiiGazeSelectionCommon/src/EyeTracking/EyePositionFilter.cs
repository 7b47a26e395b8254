/*
 * Keeps the most recent camera positions of each eye, storing null where the validity codes mark
 * that eye as unusable, and returns a position per eye for every sample. When the newest sample
 * for an eye is missing, the position is extrapolated along the line through the last two known
 * positions. With fewer than two known positions in the history, the eye comes back as (-1,-1).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Tobii.GazeSelection.Common.EyeTracking
{
	public class EyePositionFilter : IEyePositionFilter
	{
		private const int MaxCountOfExtrapolatedGazeDataPosition = 10;
		private readonly List<Point?> _latestLeftEyePoints = new List<Point?>();
		private readonly List<Point?> _latestRightEyePoints = new List<Point?>();

		/// <returns>Is (-1,-1) when eye is out of sight. </returns>
		public Tuple<Point, Point> Filter(RawGazeCoordinateEventArgs e)
		{
			Point? cameraLeftEye = new Point?(new Point(e.CameraLeftEye.X, e.CameraLeftEye.Y));
			Point? cameraRightEye = new Point?(new Point(e.CameraRightEye.X, e.CameraRightEye.Y));

			// Each listed left/right validity pair blanks one or both eyes; any other combination
			// keeps both positions as reported.
			if (e.ValidityLeftEye == EyeValidity.Validity0 && e.ValidityRightEye == EyeValidity.Validity4)
			{
				cameraRightEye = null;
			}
			if (e.ValidityLeftEye == EyeValidity.Validity4 && e.ValidityRightEye == EyeValidity.Validity0)
			{
				cameraLeftEye = null;
			}
			if (e.ValidityLeftEye == EyeValidity.Validity2 && e.ValidityRightEye == EyeValidity.Validity2)
			{
				cameraRightEye = null;
				cameraLeftEye = null;
			}
			if (e.ValidityLeftEye == EyeValidity.Validity4 && e.ValidityRightEye == EyeValidity.Validity4)
			{
				cameraRightEye = null;
				cameraLeftEye = null;
			}

			// Oldest entries are dropped so each history holds at most
			// MaxCountOfExtrapolatedGazeDataPosition samples, nulls included.
			_latestLeftEyePoints.Add(cameraLeftEye);
			while (_latestLeftEyePoints.Count > MaxCountOfExtrapolatedGazeDataPosition)
			{
				_latestLeftEyePoints.RemoveAt(0);
			}

			_latestRightEyePoints.Add(cameraRightEye);
			while (_latestRightEyePoints.Count > MaxCountOfExtrapolatedGazeDataPosition)
			{
				_latestRightEyePoints.RemoveAt(0);
			}

			var filteredLeftPoint = ExtrapolatePosition(_latestLeftEyePoints) ?? new Point(-1, -1);
			var filteredRightPoint = ExtrapolatePosition(_latestRightEyePoints) ?? new Point(-1, -1);

			return new Tuple<Point, Point>(filteredLeftPoint, filteredRightPoint);
		}

		/// <summary>
		/// Extrapolates from the two newest known positions, scaled by the number of samples
		/// missing since the newest one, relative to the index gap between those two.
		/// </summary>
		private static Point? ExtrapolatePosition(List<Point?> latestPoints)
		{
			if (latestPoints.Count == 0)
			{
				return null;
			}
			if (latestPoints.Last() != null)
			{
				return latestPoints.Last();
			}
			// Only known positions count here; with fewer than two, the eye is reported as lost.
			var points = latestPoints.Where(p => p != null).Select(p => p.Value).ToList();
			if (points.Count <= 1)
			{
				return null;
			}
			var lastPoint = points.Last();
			var beforeLastPoint = points.ElementAt(points.Count - 2);
			var lastIndexOfLastPoint = latestPoints.FindLastIndex(p => p != null && Equals(p.Value.X, lastPoint.X) && Equals(p.Value.Y, lastPoint.Y));
			var indexOfBeforeLastPoint = latestPoints.FindLastIndex(lastIndexOfLastPoint - 1, p => p != null && Equals(p.Value.X, beforeLastPoint.X) && Equals(p.Value.Y, beforeLastPoint.Y));
			// Example: with ten entries, the newest known (20,0) at index 7 and the one before
			// (10,0) at index 5, missing = 10 − 1 − 7 = 2 and spacing = 2. The result is 20 + 10 ×
			// 2 / 2 = (30,0).
			var pointsWithoutGazeData = latestPoints.Count - 1 - lastIndexOfLastPoint;
			var distancebetweenTwoLastPoints = lastIndexOfLastPoint - indexOfBeforeLastPoint;
			return new Point(lastPoint.X + (lastPoint.X - beforeLastPoint.X) * pointsWithoutGazeData / distancebetweenTwoLastPoints,
				lastPoint.Y + (lastPoint.Y - beforeLastPoint.Y) * pointsWithoutGazeData / distancebetweenTwoLastPoints);
		}
	}
}
