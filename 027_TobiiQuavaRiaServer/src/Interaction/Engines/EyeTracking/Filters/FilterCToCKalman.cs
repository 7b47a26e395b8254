/*
 * Smooths gaze coordinates with a fixed-lag Kalman filter whose noise settings are angular
 * constants converted to pixels by the parent's filter context. The filter is built and started on
 * the first valid sample, and every valid sample from then on goes through Update. The result is
 * raised as a Coordinate event carrying the input's timestamp.
 */
using System;
using System.Windows;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Filters;

namespace Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters
{
    internal class FilterCToCKalman : IInteractionFilter, ICoordinateFilter, ICoordinateProvider
    {
        private const double StandardDeviationDegrees = 0.25;
        private const double MicroSaccadeSizeDegrees = 0.08;

        private readonly EyeTrackingFilterSet _parent;
        private ICoordinateProvider _coordinateProvider;
        private FixedLagKalmanFilter _kalman = null;

        public FilterCToCKalman(EyeTrackingFilterSet parent)
        {
            _parent = parent;
        }

        private void HandleCoordinate(TimestampedPoint coordinate)
        {
            // NaN samples produce no output and neither create nor update the filter.
            if (double.IsNaN(coordinate.Point.X) || double.IsNaN(coordinate.Point.Y))
            {
                return;
            }

            // Created lazily, so the degree-to-pixel conversion is read when data starts; it is
            // built only once, so later changes to that conversion are not picked up.
            if (_kalman == null)
            {
                _kalman = CreateFilter();
                _kalman.Start(coordinate.Point);
            }

            Point filteredPoint = _kalman.Update(coordinate.Point);

            // Copying the delegate to a local avoids a null call if the last subscriber detaches
            // between the check and the call.
            EventHandler<CoordinateEventArgs> handler = Coordinate;
            if (handler != null)
            {
                handler(this, new CoordinateEventArgs(new TimestampedPoint(filteredPoint, coordinate.Timestamp)));
            }
        }

        private FixedLagKalmanFilter CreateFilter()
        {
            double standardDeviationPixels = _parent.FilterContext.DegreesToPixels(StandardDeviationDegrees);
            double microSaccadeSizePixels = _parent.FilterContext.DegreesToPixels(MicroSaccadeSizeDegrees);

            return new FixedLagKalmanFilter(standardDeviationPixels, microSaccadeSizePixels);
        }

        private void NewCoordinate(object sender, CoordinateEventArgs e)
        {
            HandleCoordinate(e.CoordinateItem);
        }

        #region ICoordinateFilter Members

        public ICoordinateProvider CoordinateProvider
        {
            set
            {
                if (_coordinateProvider != null)
                {
                    _coordinateProvider.Coordinate -= NewCoordinate;
                }
                _coordinateProvider = value;
                if (_coordinateProvider != null)
                {
                    _coordinateProvider.Coordinate += NewCoordinate;
                }
            }
        }

        #endregion

        #region ICoordinateProvider Members

        public event EventHandler<CoordinateEventArgs> Coordinate;

        #endregion
    }
}
