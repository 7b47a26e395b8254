/*
 * Raises Triggered once incoming coordinates have stayed outside the display area, widened on
 * every side by a margin, for longer than a timeout. Each CoordinateChanged event from the
 * coordinate provider goes through ShouldTrigger, which keeps two pieces of state: whether the
 * previous sample was outside, and the timestamp of the first outside sample. A sample inside the
 * margined area clears that state. Timing uses the event timestamps, not a clock. After firing,
 * the state is cleared, so further outside samples must wait a full timeout again before the next
 * trigger. Dispose detaches from the provider.
 */
using System;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.StateMachine;
using System.Windows;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Common.Triggers
{
    /// <summary>
    /// Trigger that triggers when X, Y coordinate provided by coordinateProvider stays outside the given (screen related) region (screen area + outer margin)
    /// </summary>
    public class AreaCoordinateTrigger : DisposableBase, ITrigger
    {
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly IDisplayAreaProvider _displayAreaProvider;

        /// <summary>
        /// True while a run of outside samples is being timed; false before any sample and after
        /// every reset.
        /// </summary>
        private bool _lastCoordinateWasInTriggerRegion;
        /// <summary>
        /// Timestamp of the first sample in the current outside run; DateTime.MaxValue when no run
        /// is active.
        /// </summary>
        private DateTime _firstTimeStampInTriggerRegion;
        private TimeSpan _timeout;
        /// <param name="coordinateProvider">ICoordinateProvider that events the AreaCoordinateTrigger listens to</param>
        /// <param name="displayAreaProvider">Defines the screen area.</param>
        public AreaCoordinateTrigger(ICoordinateProvider coordinateProvider, IDisplayAreaProvider displayAreaProvider)
        {
            if (coordinateProvider == null)
            {
                throw new ArgumentNullException("coordinateProvider");
            }
            if (displayAreaProvider == null)
            {
                throw new ArgumentNullException("displayAreaProvider");
            }
            
            // A factor of 0.1 widens each side by a tenth of the width or height: for a 1920x1080
            // area at 0,0 the margined rect spans -192..2112 horizontally and -108..1188
            // vertically.
            OuterMarginAsAFactorOfScreenSize = 0.1;
            // Goes through the property setter, which stores it as a TimeSpan.
            Timeout = 150; //ms
            _lastCoordinateWasInTriggerRegion = false;
            _firstTimeStampInTriggerRegion = DateTime.MaxValue;
            _displayAreaProvider = displayAreaProvider;
            _coordinateProvider = coordinateProvider;
            // Subscribes in the constructor, so samples are evaluated from construction on,
            // whether or not anyone listens to Triggered.
            _coordinateProvider.CoordinateChanged += OnCoordinateChanged;
        }

        public event EventHandler<TriggeredEventArgs> Triggered;

        public double OuterMarginAsAFactorOfScreenSize { get; set; }

        public int Timeout
        {
            get
            {
                // The cast truncates to whole milliseconds.
                return (int)_timeout.TotalMilliseconds;
            }
            set
            {
                _timeout = TimeSpan.FromMilliseconds(value);
            }
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _coordinateProvider.CoordinateChanged -= OnCoordinateChanged;
            }
        }

        private void OnCoordinateChanged(object sender, CoordinateChangedEventArgs e)
        {
            if (ShouldTrigger(e))
            {
                Trigger();
            }
        }

        private void Trigger()
        {
            if (Triggered != null)
            {
                Triggered(this, new TriggeredEventArgs(new Nil()));
            }
        }

        private bool ShouldTrigger(CoordinateChangedEventArgs e)
        {
            if (!CoordinateInTriggerRegion(e.Coordinate.X, e.Coordinate.Y))
            {
                // A coordinate inside the margined area cancels the pending trigger; the next
                // coordinate outside it starts a new timing period.
                ResetTriggerState();
                return false;
            }

            // The first coordinate outside only starts the timer, so a single sample can never
            // fire.
            if (!_lastCoordinateWasInTriggerRegion)
            {
                SetTriggerActive(e.Timestamp);
                return false;
            }
            
            // Coordinates outside before the timeout keep the timer running.
            if (_lastCoordinateWasInTriggerRegion && !TimeOutReached(e.Timestamp))
            {
                return false;
            }

            // Timeout passed: fire and clear the state, so the next outside sample starts a fresh
            // period instead of firing again immediately.
            if (_lastCoordinateWasInTriggerRegion && TimeOutReached(e.Timestamp))
            {
                ResetTriggerState();
                return true;
            }
            SetTriggerActive(e.Timestamp);
            return false;
        }

        private void ResetTriggerState()
        {
            _lastCoordinateWasInTriggerRegion = false;
            _firstTimeStampInTriggerRegion = DateTime.MaxValue;
        }

        private void SetTriggerActive(DateTime timestamp)
        {
            _lastCoordinateWasInTriggerRegion = true;
            _firstTimeStampInTriggerRegion = timestamp;
        }

        private bool TimeOutReached(DateTime currentTimeStamp)
        {
            // Duration() takes the absolute value. For example, with the first outside sample at
            // t=0 and a 150 ms timeout, a sample at 150 ms does not fire because the test is
            // strictly greater, while one at 151 ms does.
            return (currentTimeStamp - _firstTimeStampInTriggerRegion).Duration() > _timeout;
        }

        private bool CoordinateInTriggerRegion(double x, double y)
        {
            var left = _displayAreaProvider.DiuLeft;
            var top = _displayAreaProvider.DiuTop;
            var width = _displayAreaProvider.DiuWidth;
            var height = _displayAreaProvider.DiuHeight;

            var marginedArea = new Rect(
                left - width * OuterMarginAsAFactorOfScreenSize,
                top - height * OuterMarginAsAFactorOfScreenSize,
                width + width * OuterMarginAsAFactorOfScreenSize * 2,
                height + height * OuterMarginAsAFactorOfScreenSize * 2);
            // True means the point lies outside the margined rect. Rect.Contains includes the
            // edges, so a point exactly on the boundary counts as inside.
            return !marginedArea.Contains(new Point(x, y));
        }
    }
}
