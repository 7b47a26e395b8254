using System;
using System.Threading;

namespace Tobii.GazeSelection.InputMethods.GameController
{
    /// <summary>
    /// A generic input device.
    /// </summary>
    public abstract class InputDevice : IDisposable
    {
        /// <summary>
        /// Device Information
        /// </summary>
        private readonly InputDeviceInfo _deviceInfo;

        /// <summary>
        /// Lock object for enabled/disabled.
        /// </summary>
        private readonly ReaderWriterLock _enabledLock;

        /// <summary>
        /// Lock object for disposed state.
        /// </summary>
        private readonly ReaderWriterLock _disposedLock;

        /// <summary>
        /// Synchronization context initially belonging to main thread.
        /// </summary>
        private readonly SynchronizationContext _syncContext;

        /// <summary>
        /// State of the device.
        /// </summary>
        private bool _enabled;

        /// <summary>
        /// Disposed state of the device.
        /// </summary>
        private bool _disposed;
        
        /// <summary>
        /// Indicates whether an InputDeviceEvent.ButtonDown event was caught. 
        /// Updates on next InputDeviceEvent.ButtonDown or InputDeviceEvent.ButtonUp event.
        /// Is used for mapping ButtonUp events to ButtonDown.
        /// </summary>
        private bool _buttonDown;

        /// <summary>
        /// Last button which was down pressed when the last InputDeviceEvent.ButtonUp event was caught.
        /// Updates on next InputDeviceEvent.ButtonUp event.
        /// Is used for mapping ButtonDown events to right ButtonUp.
        /// </summary>
        private int _lastButton;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="deviceInfo">Information about device.</param>
        protected InputDevice(InputDeviceInfo deviceInfo)
        {
            if (deviceInfo == null)
            {
                throw new ArgumentNullException("deviceInfo");
            }

            _deviceInfo = deviceInfo;

            _enabledLock = new ReaderWriterLock();
            _disposedLock = new ReaderWriterLock();

            // Events are marshalled to the context current at construction. With none, the default
            // context runs Send inline on the calling thread and Post on the thread pool.
            _syncContext = SynchronizationContext.Current ?? new SynchronizationContext();
        }

        /// <summary>
        /// Finalizer path: the base Dispose(false) only marks the device disposed. Overrides must
        /// not touch managed objects when disposing is false.
        /// </summary>
        ~InputDevice()
        {
            Dispose(false);
        }

        /// <summary>
        /// Event triggered when the device has been clicked.
        /// </summary>
        private event EventHandler<InputDeviceEventArgs> _click;
        /// <summary>
        /// Add and remove throw ObjectDisposedException once the device is disposed, so unsubscribe
        /// before disposing it.
        /// </summary>
        public event EventHandler<InputDeviceEventArgs> Click
        {
            add
            {
                CheckDisposed();
                lock (this)
                {
                    _click += value;
                }
            }
            remove
            {
                CheckDisposed();
                lock (this)
                {
                    _click -= value;
                }
            }
        }

        /// <summary>
        /// Event triggered when raw input has been received by device.
        /// </summary>
        private event EventHandler<InputDeviceEventArgs> _rawInput;
        public event EventHandler<InputDeviceEventArgs> RawInput
        {
            add
            {
                CheckDisposed();
                lock (this)
                {
                    _rawInput += value;
                }
            }
            remove
            {
                CheckDisposed();
                lock (this)
                {
                    _rawInput -= value;
                }
            }
        }

        /// <summary>
        /// Gets Information about device.
        /// </summary>
        public InputDeviceInfo DeviceInfo
        {
            get 
            {
                CheckDisposed();
                return _deviceInfo;
            }
        }

        /// <summary>
        /// Gets or sets if device is enabled for input. 
        /// Keep track of disposing since it uses unmanaged resources.
        /// </summary>
        public virtual bool Enabled
        {
            get
            {
                CheckDisposed();
                try
                {
                    // -1 waits indefinitely for the lock.
                    _enabledLock.AcquireReaderLock(-1);
                    return _enabled;
                }
                finally
                {
                    _enabledLock.ReleaseReaderLock();
                }
            }
            set
            {
                CheckDisposed();
                try
                {
                    _enabledLock.AcquireWriterLock(-1);
                    _enabled = value;
                }
                finally
                {
                    _enabledLock.ReleaseWriterLock();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the device is disposed.
        /// </summary>
        public bool IsDisposed
        {
            // Readable after disposal, unlike the other members, which call CheckDisposed and
            // throw.
            get
            {
                try
                {
                    _disposedLock.AcquireReaderLock(-1);
                    return _disposed;
                }
                finally
                {
                    _disposedLock.ReleaseReaderLock();
                }
            }
            private set
            {
                try
                {
                    _disposedLock.AcquireWriterLock(-1);
                    _disposed = value;
                }
                finally
                {
                    _disposedLock.ReleaseWriterLock();
                }
            }
        }

        /// <summary>
        /// Gets the last time when the device was active.
        /// </summary>
        public DateTime LastActivityTime { get; set; }

        /// <summary>
        /// Dispose caches and all 
        /// resources acquired by this object.
        /// </summary>
        public void Dispose()
        {
            // SuppressFinalize follows the managed dispose, so the finalizer does not run
            // Dispose(false) again.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Calculates the event time stamp from the current time.
        /// </summary>
        /// <param name="utcNow">Current time.</param>
        protected static long GetEventTimestamp(DateTime utcNow)
        {
            // Timestamps from DirectInput are in ms. DateTime.Ticks are 10,000 ticks per ms
            return utcNow.Ticks / 10000;
        }

        /// <summary>
        /// Forwards all type of input, posted in a thread safe manner using the sync context.
        /// </summary>
        protected void ForwardRawInput(InputDeviceEventArgs args)
        {
            // No press/release tracking here: every raw event is forwarded, with Move posted and
            // the rest sent.
            OnRawInputEvent(args);
        }

        /// <summary>
        /// Forwards button up and down, posted in a thread safe manner using the sync context.
        /// </summary>
        protected void ForwardInput(InputDeviceEvent trigger, int button)
        {
            // Input arriving after disposal is dropped without raising any event.
            if (IsDisposed)
            {
                return;
            }

            // A release counts only while a press is active and only for the button that was
            // pressed; releases of other buttons are ignored.
            bool clickedUp = _buttonDown && button == _lastButton && trigger == InputDeviceEvent.ButtonUp;
            // Any button may start a press, but only while none is active; repeated ButtonDown
            // reports are ignored.
            bool clickedDown = !_buttonDown && trigger == InputDeviceEvent.ButtonDown;

            // A None report for a different button than the pressed one ends the press silently,
            // with no ButtonUp raised. Example: button 3 is pressed, then a None report for button
            // 5 clears the state.
            bool deviceMissingButtonUp = _buttonDown && trigger == InputDeviceEvent.None && !(button == _lastButton);
            // Device missing button up event: 
            // the device would otherwise stay in a pressed state until it has generated another ButtonUp event

            if (clickedDown || clickedUp)
            {

                switch (trigger)
                {
                    case InputDeviceEvent.ButtonDown:
                        if (!_buttonDown)
                        {
                            // The flag is set before the ButtonDown event and cleared only after
                            // the ButtonUp event, so handlers for both see the press as active.
                            _buttonDown = true;
                            OnClickEvent(new InputDeviceEventArgs(DeviceInfo, InputDeviceEvent.ButtonDown, button));
                        }
                        break;
                    case InputDeviceEvent.ButtonUp:
                        if (_buttonDown)
                        {
                            OnClickEvent(new InputDeviceEventArgs(DeviceInfo, trigger, button));
                            _buttonDown = false;
                        }
                        break;
                }

                // Recorded for presses and releases alike; the next ButtonUp must match this
                // button.
                _lastButton = button;
            }
            else if (deviceMissingButtonUp)
            {
                //Recover from the missing ButtonUp event
                _buttonDown = false;
            }
        }

        /// <summary>
        /// Implementation specific resource releasing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Overrides that release device resources should call this base, so that IsDisposed
            // becomes true and later input is dropped and later member calls throw.
            IsDisposed = true;
        }

        /// <summary>
        /// Triggers the click event. The call is sent to the thread the device is started from.
        /// </summary>
        private void OnClickEvent(InputDeviceEventArgs e)
        {
            // Send blocks the calling thread until the click handlers return on the captured
            // context.
            _syncContext.Send(delegate { RaiseEvent(_click, e); }, null);
        }

        /// <summary>
        /// Triggers the raw input event. The call is sent to the thread the device is started from.
        /// </summary>
        private void OnRawInputEvent(InputDeviceEventArgs e)
        {
            // Moves are posted without waiting, so frequent moves do not stall the caller. Other
            // raw input waits for its handlers, as clicks do.
            if (e.Trigger == InputDeviceEvent.Move)
            {
                _syncContext.Post(delegate { RaiseEvent(_rawInput, e); }, null);
            }
            else
            {
                _syncContext.Send(delegate { RaiseEvent(_rawInput, e); }, null);
            }
        }

        /// <summary>
        /// Checks dispose state.
        /// </summary>
        /// <exception cref="ObjectDisposedException">The device has already been disposed.</exception>
        private void CheckDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        /// <summary>
        /// Raise the event.
        /// </summary>
        private void RaiseEvent(EventHandler<InputDeviceEventArgs> eventHandler, InputDeviceEventArgs e)
        {
            // The delegate is read when the marshalled call runs on the context, not when the
            // input arrived.
            var handler = eventHandler;
            if (handler != null)
            {
                handler.Invoke(this, e);
            }
        }
    }
}
