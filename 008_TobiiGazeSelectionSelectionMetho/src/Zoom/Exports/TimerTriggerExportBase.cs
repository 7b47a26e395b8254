/*
 * A timer trigger that recomputes its interval each time it is activated, using the last gaze
 * coordinate. If that coordinate lies within a margin of the edge of the zoom working bounds, the
 * interval is lengthened; otherwise the base interval is used. Settings, coordinates and bounds
 * are read at activation, not cached.
 */
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Exports
{
    public class TimerTriggerExportBase : TimerTrigger
    {
        private readonly ISettingsStore _settingsStore;
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly IZoomBounds _zoomBounds;

        public TimerTriggerExportBase(
            ISettingsStore settingsStore,
            ICoordinateProvider coordinateProvider,
            IZoomBounds zoomBounds)
        {
            _settingsStore = settingsStore;
            _coordinateProvider = coordinateProvider;
            _zoomBounds = zoomBounds;

            // Both values start at 1000 ms, so the trigger has an interval before its first
            // activation. A later change to BaseIntervalInMilliseconds takes effect only at the
            // next activation.
            IntervalInMilliseconds = BaseIntervalInMilliseconds = 1000;
        }

        public double BaseIntervalInMilliseconds { get; set; }

        /// <summary>
        /// The interval is set before the base activation runs, so the activated trigger uses the
        /// value just computed.
        /// </summary>
        protected override void ActivateTrigger()
        {
            SetIntervalBasedOnZoomPosition();

            base.ActivateTrigger();
        }

        protected void SetIntervalBasedOnZoomPosition()
        {
            // Margin is the snap margin times the multiplier, for example 20 × 1.5 = 30.
            var cornerMargin = _settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.ZoomCenterSnapMargin) *
                                   _settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.SnapToSmoothSnapMultiplier);

            var location = _coordinateProvider.LastCoordinate.Coordinate;

            // This tests for a point outside the working bounds shrunk by the margin on every
            // side; with Left 0 and margin 30, X = 25 counts as an edge point, and X = 30 does not
            // because the comparison is strict.
            if (location.X < (_zoomBounds.WorkingBounds.Left + cornerMargin)
                || location.X > (_zoomBounds.WorkingBounds.Right - cornerMargin)
                || location.Y < (_zoomBounds.WorkingBounds.Top + cornerMargin)
                || location.Y > (_zoomBounds.WorkingBounds.Bottom - cornerMargin))
            {
                // For example, base 1000 × corner multiplier 2 gives 2000 ms.
                IntervalInMilliseconds = BaseIntervalInMilliseconds * _settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.CornerZoomTimeMultiplier);
                return;
            }

            // Resetting here keeps a longer edge interval from an earlier activation from carrying
            // over.
            IntervalInMilliseconds = BaseIntervalInMilliseconds;
        }
    }
}
