/*
 * Turns each gaze sample into a coordinate event carrying the sample's screen gaze point and
 * timestamp, without filtering, so NaN points pass on as they are. Setting GazeDataProvider
 * detaches from any previous provider first.
 */
using System;
using System.Windows;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Filters;

namespace Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters
{
    internal class FilterGToCRawConverter : IInteractionFilter, IGazeDataFilter, ICoordinateProvider
    {
        private IGazeDataProvider _gazeDataProvider;

        #region IGazeDataFilter Members

        private void NewGazeData(object sender, GazeDataEventArgs e)
        {
            EventHandler<CoordinateEventArgs> handler = Coordinate;
            if (handler != null)
            {
                // The event is raised with the upstream sender rather than this converter.
                handler(sender, new CoordinateEventArgs(
                    new TimestampedPoint(e.Data.ScreenGazePoint, e.Data.Timestamp)));
            }
        }

        public IGazeDataProvider GazeDataProvider
        {
            set
            {
                if (_gazeDataProvider != null)
                {
                    _gazeDataProvider.GazeDataReceived -= NewGazeData;
                }
                _gazeDataProvider = value;
                if (_gazeDataProvider != null)
                {
                    _gazeDataProvider.GazeDataReceived += NewGazeData;
                }
            }
        }

        #endregion

        #region ICoordinateProvider Members

        public event EventHandler<CoordinateEventArgs> Coordinate;

        #endregion
    }
}
