/*
 * Records gaze coordinates while tracking is on and returns interpolated positions for any
 * timestamp through a SmoothPursuitCalculator. Each coordinate from the decorated provider arrives
 * through CoordinateChangedHandler and is stored with a timestamp converted to relative time.
 * Storing it drops the current calculator, so the next query rebuilds it from all data collected
 * so far. The internal properties build the calculator on demand before reading its
 * offset-correction recommendation, its reliability flag or its filtered points. Three fitting
 * thresholds are read from the settings store once, at construction.
 */
using System;
using System.Collections.Generic;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    public class CoordinateInterpolator : CoordinateProviderDecorator, ICoordinateInterpolator
    {
        private readonly TimeToRelativeTimeConverter _timeToRelativeTimeConverter;
        /// <summary>
        /// Kept in step with the relative timestamps held by the converter: each accepted
        /// coordinate adds one entry to both, and RestartInterpolation clears both.
        /// </summary>
        private readonly List<DiuPoint> _dataPoints;
        /// <summary>
        /// Null after new data arrives or after a restart; GetInterpolatedPoint rebuilds it lazily.
        /// </summary>
        private SmoothPursuitCalculator _smoothPursuitCalculator;
        private int _millisecondsToIgnoreForOffsetCorrection;
        private int _minimumNumberOfDataPointsForOffsetCorrection;
        private double _minimumRSquareValueForOffsetCorrectionFunctionFitting;

        public CoordinateInterpolator(ICoordinateProvider coordinateProvider)
            : base(coordinateProvider)
        {
            ReadSettings();

            _timeToRelativeTimeConverter = new TimeToRelativeTimeConverter();
            _dataPoints = new List<DiuPoint>();
        }

        public IEnumerable<DiuPoint> DataPoints
        {
            get { return _dataPoints; }
        }

        public bool IsTracking { get; set; }

        internal bool RecommendsOffsetCorrection
        {
            get
            {
                // Force the calculation of the smooth pursuit data (if not already done):
                if (_smoothPursuitCalculator == null)
                {
                    // Called only to build the calculator; the interpolated point is discarded.
                    GetInterpolatedPoint(DateTime.Now);
                }

                return _smoothPursuitCalculator != null && _smoothPursuitCalculator.RecommendsOffsetCorrection;
            }
        }

        internal bool SmoothPursuitCalculationIsReliable
        {
            get
            {
                // Force the calculation of the smooth pursuit data (if not already done):
                if (_smoothPursuitCalculator == null)
                {
                    GetInterpolatedPoint(DateTime.Now);
                }

                return _smoothPursuitCalculator != null && _smoothPursuitCalculator.CalculatedSmoothPursuitDataIsReliable;
            }
        }

        internal IList<DiuPoint> FilteredDataPoints
        {
            get
            {
                // Force the calculation of the smooth pursuit data (if not already done):
                if (_smoothPursuitCalculator == null)
                {
                    GetInterpolatedPoint(DateTime.Now);
                }

                return _smoothPursuitCalculator == null ? null : _smoothPursuitCalculator.FilteredDataPoints;
            }
        }

        public void RestartInterpolation()
        {
            _timeToRelativeTimeConverter.ClearData();
            _dataPoints.Clear();
            // The next query builds a fresh calculator over the now empty data.
            _smoothPursuitCalculator = null;
        }

        /// <summary>
        /// Returns the interpolated point for the given timestamp.
        /// </summary>
        public DiuPoint GetInterpolatedPoint(DateTime timestamp)
        {
            // Lazy initialization (because when offset correction is applied we may have new data available later).
            if (_smoothPursuitCalculator == null)
            {
                _smoothPursuitCalculator = new SmoothPursuitCalculator(
                    _dataPoints,
                    _timeToRelativeTimeConverter.RelativeTimestamps,
                    _millisecondsToIgnoreForOffsetCorrection,
                    _minimumNumberOfDataPointsForOffsetCorrection,
                    _minimumRSquareValueForOffsetCorrectionFunctionFitting);
            }
            // The query timestamp goes through the same converter that recorded the stored
            // timestamps before it reaches the calculator.
            return _smoothPursuitCalculator.GetCoordinate(_timeToRelativeTimeConverter.ToRelativeTimestamp(timestamp));
        }

        public void AddCoordinate(DateTime timestamp, DiuPoint coordinate)
        {
            // Coordinates that arrive while IsTracking is false are dropped and leave the stored
            // data and the calculator untouched.
            if (!IsTracking)
            {
                return;
            }
            _timeToRelativeTimeConverter.AddDataPoint(timestamp);
            _dataPoints.Add(coordinate);
            _smoothPursuitCalculator = null; // force re-calculation
        }

        protected override void Dispose(bool disposeManaged)
        {
            base.Dispose(disposeManaged);
        }

        protected override void CoordinateChangedHandler(object sender, CoordinateChangedEventArgs e)
        {
            // Every coordinate event from the decorated provider goes into AddCoordinate, so
            // IsTracking also gates the event stream.
            AddCoordinate(e.Timestamp, e.Coordinate);
        }

        private void ReadSettings()
        {
            var settings = SettingsStore.Instance;

            // Read once at construction; later changes to these settings do not reach an existing
            // instance.
            _millisecondsToIgnoreForOffsetCorrection = settings.GetValueOrDefault<int>(GazeSelectionSettings.MillisecondsToIgnoreForOffsetCorrection);
            _minimumNumberOfDataPointsForOffsetCorrection = settings.GetValueOrDefault<int>(GazeSelectionSettings.MinimumNumberOfDataPointsForOffsetCorrection);
            _minimumRSquareValueForOffsetCorrectionFunctionFitting = settings.GetValueOrDefault<double>(GazeSelectionSettings.MinimumRSquareValueForOffsetCorrectionFunctionFitting);
        }
    }
}
