/*
 * Switches the server's current interaction method to the mouse while the user is active and hands
 * control back after a quiet period. Throttled mouse moves trigger a takeover, which saves the
 * displaced method; they then set the focused object from the pointer and raise MouseDataReceived.
 * A 100 ms timer compares the latest keyboard and mouse activity with the idle timeout and either
 * takes over or restores the saved method. Flags such as _enabled and _disposed are read under one
 * lock, while the interaction manager's method is set outside it.
 */
using Microsoft.Win32;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.PlatformServices.Input;
using Tobii.QuavaRia.Server.Input;
using System;
using System.Threading;
using System.Windows;

namespace Tobii.QuavaRia.Server.Interaction.Engines
{
    /// <summary>
    /// Drives interaction from the mouse.
    /// </summary>
    public sealed class MouseInteractionEngine : IInteractionEngine, IDisposable
    {
        public event EventHandler<MouseDataEventArgs> MouseDataReceived;

        /// <summary>
        /// All three dependencies are checked before anything is subscribed, so a failed
        /// construction leaves no handler, timer or static event registration behind.
        /// </summary>
        public MouseInteractionEngine(
            IServerInteractionManager interactionManager,
            IInputAggregator inputAggregator,
            IErrorReportingService errorReportingService)
        {
            if (interactionManager == null)
            {
                throw new ArgumentNullException("interactionManager");
            }
            if (inputAggregator == null)
            {
                throw new ArgumentNullException("inputAggregator");
            }
            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }

            this._interactionManager = interactionManager;
            this._inputAggregator = inputAggregator;
            this._errorReportingService = errorReportingService;
            // Keyboard or mouse activity within the last 2000 ms keeps the mouse in control by
            // default.
            this._idleTimeoutMs = 2000;

            _inputAggregator.Mouse.AddMoveHandler(MouseMoved);
            // Due time 0 runs the first idle check at once, then every 100 ms on a thread-pool
            // thread, concurrently with MouseMoved.
            _timer = new Timer(MouseIdleCheck, null, 0, 100);

            // A system clock change makes the stored timestamps incomparable; reset them.
            Microsoft.Win32.SystemEvents.TimeChanged += OnSystemTimeChanged;
        }

        private void OnSystemTimeChanged(object sender, EventArgs args)
        {
            // Both stamps get the same instant, so the strict comparison in MouseIdleCheck fails
            // until activity later than this is read, and the next tick restores any overtaken
            // method.
            _overrideEnabledAt = _lastActivity = DateTime.UtcNow;
        }

        public long IdleTimeoutMs
        {
            get
            {
                lock (_lockObject)
                {
                    return _idleTimeoutMs;
                }
            }
            set
            {
                lock (_lockObject)
                {
                    _idleTimeoutMs = value;
                }
            }
        }

        #region Private members

        private void MouseMoved(object sender, InputDeviceEventArgs e)
        {
            try
            {
                lock (_lockObject)
                {
                    if (_disposed)
                    {
                        return;
                    }
                }

                // ignore moves reported less than 25 ms after the previous one
                if ((DateTime.UtcNow - _lastMove).TotalMilliseconds < 25)
                {
                    return;
                }

                TakeOver();

                DriveInteractionFromMouse(new Point(e.X, e.Y));

                // Stamped after the move is handled, so the 25 ms gap counts from the last
                // accepted move; rejected moves don't reset it.
                _lastMove = DateTime.UtcNow;
            }
            catch (Exception ex)
            {
                _errorReportingService.LogError("Exception thrown in MouseMoved event handler.", ex);
            }
        }

        /// <summary>
        /// Does nothing after disposal, while enabled, or when the method is already Mouse (only a
        /// warning is logged), so _overtakenMethod never holds Mouse.
        /// </summary>
        private void TakeOver()
        {
            lock (_lockObject)
            {
                if (_disposed || _enabled)
                {
                    return;
                }

                InteractionMethod method = _interactionManager.CurrentInteractionMethod;
                if (method == InteractionMethod.Mouse)
                {
                    _errorReportingService.LogWarn("Mouse interaction engine trying to take over from " + method);
                    return;
                }

                // Save interaction method for restore() later
                _overtakenMethod = method;
            }

            // Called after the lock is released, so the manager's handling of the change doesn't
            // run while this engine's lock is held.
            _interactionManager.CurrentInteractionMethod = InteractionMethod.Mouse;
        }

        private void DriveInteractionFromMouse(Point mousePixelCoordinate)
        {
            lock (_lockObject)
            {
                if (_disposed || !_enabled)
                {
                    return;
                }
            }

            if (_canDriveInteraction)
            {
                _interactionManager.SetFocusedObjectFromPoint(mousePixelCoordinate, this);

                // Copying the delegate first keeps a concurrent unsubscribe from nulling it
                // between the check and the call.
                EventHandler<MouseDataEventArgs> handler = MouseDataReceived;
                if (handler != null)
                {
                    handler(this, new MouseDataEventArgs(mousePixelCoordinate));
                }
            }
        }

        /// <summary>
        /// The override stamp and timeout are copied under the lock, then used without it.
        /// </summary>
        private void MouseIdleCheck(object state)
        {
            try
            {
                DateTime overrideEnabledAt;
                long idleTimeout;
                lock (_lockObject)
                {
                    if (_disposed)
                    {
                        return;
                    }

                    overrideEnabledAt = _overrideEnabledAt;
                    idleTimeout = _idleTimeoutMs;
                }

                // _lastActivity advances to the later of the keyboard and mouse activity times and
                // never moves back here.
                if (_inputAggregator.Keyboard.LastSignificantActivityTime > _lastActivity)
                {
                    _lastActivity = _inputAggregator.Keyboard.LastSignificantActivityTime;
                }
                if (_inputAggregator.Mouse.LastSignificantActivityTime > _lastActivity)
                {
                    _lastActivity = _inputAggregator.Mouse.LastSignificantActivityTime;
                }

                // With a 2000 ms timeout, activity 1500 ms ago takes over and activity 2500 ms ago
                // restores; activity older than the last enabling of CanDriveInteraction never
                // takes over. At startup both stamps are MinValue, so it restores, which does
                // nothing without a saved method.
                if (_lastActivity > overrideEnabledAt &&
                    (DateTime.UtcNow - _lastActivity).TotalMilliseconds < idleTimeout)
                {
                    TakeOver();
                }
                else
                {
                    RestoreOvertakenInteractionMethod();
                }
            }
            catch (Exception ex)
            {
                // Logged, not rethrown: an exception escaping a thread-pool timer callback would
                // end the process.
                _errorReportingService.LogError("Exception thrown in MouseIdleCheck timer callback.", ex);
            }
        }

        /// <summary>
        /// Runs once per takeover, because the saved method is cleared under the lock before the
        /// manager is called; it does nothing unless the engine is enabled.
        /// </summary>
        private void RestoreOvertakenInteractionMethod()
        {
            InteractionMethod interactionMethod;
            lock (_lockObject)
            {
                if (_disposed || !_enabled || !_overtakenMethod.HasValue)
                {
                    return;
                }

                interactionMethod = _overtakenMethod.Value;
                _overtakenMethod = null;
            }

            _interactionManager.CurrentInteractionMethod = interactionMethod;
        }

        #endregion

        #region IInteractionEngine implementation

        /// <summary>
        /// True to indicate mouse events can drive interaction, false if they should be ignored.
        /// </summary>
        public bool CanDriveInteraction
        {
            get
            {
                lock (_lockObject)
                {
                    return _canDriveInteraction;
                }
            }
            set
            {
                bool restore = false;
                lock (_lockObject)
                {
                    // Turning it on stamps _overrideEnabledAt so earlier activity can't cause a
                    // takeover; turning it off restores the overtaken method after the lock is
                    // released.
                    if (value != _canDriveInteraction)
                    {
                        _canDriveInteraction = value;
                        if (_canDriveInteraction)
                        {
                            _overrideEnabledAt = DateTime.UtcNow;
                        }
                        else
                        {
                            restore = true;
                        }
                    }
                }

                if (restore)
                {
                    RestoreOvertakenInteractionMethod();
                }
            }
        }

        /// <summary>
        /// Interaction method the engine uses to drive interaction from the mouse events.
        /// </summary>
        public InteractionMethod Method
        {
            get
            {
                return InteractionMethod.Mouse;
            }
        }

        /// <summary>
        /// True to indicate that the engine is enabled and clients receive the mouse-based messages.
        /// </summary>
        public bool Enabled
        {
            get
            {
                lock (_lockObject)
                {
                    return _enabled;
                }
            }
            set
            {
                lock (_lockObject)
                {
                    _enabled = value;
                }
            }
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// A second call does nothing; unsubscribing from the static TimeChanged event stops it
        /// from keeping the engine reachable, and callbacks already running see _disposed and
        /// return.
        /// </summary>
        public void Dispose()
        {
            lock (_lockObject)
            {
                if (!_disposed)
                {
                    _disposed = true;

                    _inputAggregator.Mouse.RemoveMoveHandler(MouseMoved);
                    Microsoft.Win32.SystemEvents.TimeChanged -= OnSystemTimeChanged;
                    if (_timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }
                }
            }
        }

        #endregion

        #region Private members

        private readonly IServerInteractionManager _interactionManager;
        private readonly IInputAggregator _inputAggregator;
        private readonly IErrorReportingService _errorReportingService;

        private readonly object _lockObject = new object();

        private bool _enabled;
        private bool _canDriveInteraction;
        /// <summary>
        /// MinValue lets the first move pass the throttle.
        /// </summary>
        private DateTime _lastMove = DateTime.MinValue;
        private DateTime _lastActivity = DateTime.MinValue;
        private DateTime _overrideEnabledAt = DateTime.MinValue;
        private long _idleTimeoutMs;
        /// <summary>
        /// Method displaced by the last takeover; null when nothing is waiting to be restored.
        /// </summary>
        private InteractionMethod? _overtakenMethod;
        private bool _disposed;
        private Timer _timer;

        #endregion
    }
}
