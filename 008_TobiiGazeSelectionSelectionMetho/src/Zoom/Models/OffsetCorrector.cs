/*
 * Maps an interpolated gaze position back through a scaling. It can also correct that position by
 * how far gaze has drifted from where the start position would have moved under the zoom.
 * InitializeCorrection must run before GetCorrectedCoordinate, which reads the start time and
 * start factor it stores.
 */
using System;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
	/// <summary>
	/// The OffsetCorrector handles the correction of selection offset for smooth pursuits when zooming.
	/// </summary>
	public class OffsetCorrector
	{
		private readonly ICoordinateInterpolator _interpolator;
		private double _scalingFactorAtStartTime;
		private DateTime _startTime;

		public OffsetCorrector(ICoordinateInterpolator interpolator)
        {
            _interpolator = interpolator;
        }

	    public DiuPoint GetCorrectedCoordinate(DateTime timestamp, double scalingFactor, DiuPoint scalingCenter)
        {
            // Equal factors would make the division below divide by zero, so the uncorrected
            // mapping is returned instead.
            if (scalingFactor == _scalingFactorAtStartTime)
                return GetCoordinateWithoutCorrection(timestamp, scalingFactor, scalingCenter);
            var startCoordinate = _interpolator.GetInterpolatedPoint(_startTime);
            var currentCoordinate = _interpolator.GetInterpolatedPoint(timestamp);

			// This is where the start position appears after zooming from the start factor to this
			// one: with center 0, start factor 1, start 100 and factor 2 it is 200. A current
			// position of 190 then gives a drift of -10, a corrected point of 180 and a result of
			// 90.
			var zoomedStartCoordinate = scalingCenter + scalingFactor * (startCoordinate - scalingCenter) / _scalingFactorAtStartTime;

            // Dividing by the factor growth scales the drift per unit of zoom.
            var correctionVector = (currentCoordinate - zoomedStartCoordinate) / (scalingFactor - _scalingFactorAtStartTime);
            var correctedSelectionPoint = currentCoordinate + correctionVector;

			return scalingCenter + (correctedSelectionPoint - scalingCenter)/scalingFactor;
		}

		public DiuPoint GetCoordinateWithoutCorrection(DateTime timestamp, double scalingFactor, DiuPoint scalingCenter)
		{
		    var currentCoordinate = _interpolator.GetInterpolatedPoint(timestamp);
		    return scalingCenter + (currentCoordinate - scalingCenter)/scalingFactor;
		}

	    public void InitializeCorrection(DateTime startTime, double initialScalingFactor)
        {
            _startTime = startTime;
            _scalingFactorAtStartTime = initialScalingFactor;
        }
    }
}
