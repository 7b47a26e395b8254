using System;
using System.Threading;
using System.Timers;
using Tobii.QuavaRia.Common.EyeExperience.Logging;

namespace Tobii.QuavaRia.PlatformServices.Input
{
    /// <summary>
    /// Provides common functionality for input device data.
    /// </summary>
    public abstract class InputDevice : IDisposable
    {
        /// <summary>
        /// Contains the device information.
        /// </summary>
        private readonly InputDeviceInfo _deviceInfo;

        /// <summary>
        /// Thread locking mechanism of the enabled state.
        /// </summary>
        private readonly ReaderWriterLock _enabledLock;

        /// <summary>
        /// Thread locking mechanism of the disposed state.
        /// </summary>
        private readonly ReaderWriterLock _disposedLock;

        /// <summary>
        /// Contains the enabled state.
        /// </summary>
        private bool _enabled;

        /// <summary>
        /// Contains the disposed state.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Target of raw input events.
        /// </summary>
        protected readonly SynchronizationContext _syncContext;

        /// <summary>
        /// Contains the device configuration options.
        /// </summary>
        private readonly InputDeviceConfig _config;

        /// <summary>
        /// Contains state information on button down.
        /// </summary>
        private bool _buttonDown;

        /// <summary>
        /// Contains the last button read.
        /// </summary>
        private int _lastButton;

        /// <summary>
        /// Contains the filter timeout timer.
        /// </summary>
        private System.Timers.Timer _filterTimer;

        /// <summary>
        /// Contains the time stamp, in milliseconds, of the last handled button up event.
        /// </summary>
        private long _timeStampMs;

        /// <summary>
        /// Thread locking mechanism for the timer
        /// </summary>
        private readonly object _filterLock = new object();

        /// <summary>
        /// Contains the last modifiers read.
        /// </summary>
        private int _lastModifiers;

        /// <summary>
        /// Backing event for filtered clicks.
        /// </summary>
        private event EventHandler<InputDeviceEventArgs> _Click;

        /// <summary>
        /// Backing event for raw input.
        /// </summary>
        private event EventHandler<InputDeviceEventArgs> _RawInput;

        /// <summary>
        /// Gets or sets the time for last activity.
        /// </summary>
        public DateTime LastActivityTime { get; set; }

        /// <summary>
        /// Gets or sets the time for last significant activity.
        /// </summary>
        public DateTime LastSignificantActivityTime { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputDevice"/> class.
        /// </summary>
        /// <param name="deviceInfo"> Device information. </param>
        /// <exception cref="System.ArgumentNullException"> Thrown when input device info is null. </exception>
        protected InputDevice(InputDeviceInfo deviceInfo)
        {            
            if (deviceInfo == null)
            {
                throw new ArgumentNullException("deviceInfo");
            }
                      
            this._deviceInfo = deviceInfo;
            this._enabledLock = new ReaderWriterLock();
            this._disposedLock = new ReaderWriterLock();
            _syncContext = SynchronizationContext.Current ?? new SynchronizationContext();
            this._config = new InputDeviceConfig(this.DeviceInfo);

            this._filterTimer = new System.Timers.Timer();
            this._filterTimer.AutoReset = false;
            this._filterTimer.Elapsed += this.OnClickTimeout;
        }

        /// <summary>
        /// Releases the resources associated with this object.
        /// </summary>
        /// <remarks>
        /// The finalize method is invoked by the framework before the purging memory during a garbage collection pass.
        /// The finalize method is not called if a constructor throws an exception.
        /// Enabled will be set to false.
        /// </remarks>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets device information.
        /// </summary>
        /// <exception cref="System.ObjectDisposedException">Is thrown if called on a disposed object.</exception>
        public InputDeviceInfo DeviceInfo
        {
            get
            {
                this.CheckDisposed();
                return this._deviceInfo;
            }
        }

        /// <summary>
        /// Gets device configuration data.
        /// </summary>
        /// <exception cref="System.ObjectDisposedException">Is thrown if called on a disposed object.</exception>
        public InputDeviceConfig DeviceConfig
        {
            get
            {
                this.CheckDisposed();
                return this._config;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the device is enabled.
        /// </summary>
        /// <exception cref="System.ObjectDisposedException">Is thrown if called on a disposed object.</exception>
        public virtual bool Enabled
        {
            get
            {
                this.CheckDisposed();
                try
                {
                    this._enabledLock.AcquireReaderLock(-1);
                    return this._enabled;
                }
                finally
                {
                    this._enabledLock.ReleaseReaderLock();
                }
            }

            set
            {
                this.CheckDisposed();
                try
                {
                    this._enabledLock.AcquireWriterLock(-1);
                    this._enabled = value;
                }
                finally
                {
                    this._enabledLock.ReleaseWriterLock();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether a request to retrieve the state of the object has been made.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                try
                {
                    this._disposedLock.AcquireReaderLock(-1);
                    return this._disposed;
                }
                finally
                {
                    this._disposedLock.ReleaseReaderLock();
                }
            }

            private set
            {
                try
                {
                    this._disposedLock.AcquireWriterLock(-1);
                    this._disposed = value;
                }
                finally
                {
                    this._disposedLock.ReleaseWriterLock();
                }
            }
        }

        /// <summary>
        /// Events generated by clicks.
        /// These events will return the filtered information
        /// pertaining to clicks.
        /// </summary>
        /// <exception cref="System.ObjectDisposedException">Is thrown if called on a disposed object.</exception>
        public event EventHandler<InputDeviceEventArgs> Click
        {
            add
            {
                this.CheckDisposed();
                lock (this)
                {
                    this._Click += value;
                }
            }

            remove
            {
                this.CheckDisposed();
                lock (this)
                {
                    this._Click -= value;
                }
            }
        }

        /// <summary>
        /// Events generated by raw input.
        /// For most devices using this will generate many events for every actually triggered action.
        /// </summary>
        /// <exception cref="System.ObjectDisposedException">Is thrown if called on a disposed object.</exception>
        public event EventHandler<InputDeviceEventArgs> RawInput
        {
            add
            {
                this.CheckDisposed();
                lock (this)
                {
                    this._RawInput += value;
                }
            }

            remove
            {
                this.CheckDisposed();
                lock (this)
                {
                    this._RawInput -= value;
                }
            }
        }

        /// <summary>
        /// Invokes <see cref="OnRawInputEvent"/> for forwarding of the raw input event.
        /// </summary>
        /// <param name="args">Contains the arguments for the event.</param>
        protected void ForwardRawInput(InputDeviceEventArgs args)
        {
            this.OnRawInputEvent(args);
        }

        /// <summary>
        /// Invokes <see cref="OnRawInputEvent"/> or <see cref="OnClickEvent"/> for forwarding of the input event.
        /// </summary>
        /// <param name="trigger">Contains the type of event that triggered the input.</param>
        /// <param name="button">Contains the key code for the key or button pressed/released on the device.</param>
        /// <param name="modifiers">Contains the modifiers that were active when the event was triggered.</param>
        /// <param name="x">Contains the x-coordinate, relative to the virtual screen, on which the event occurred.</param>
        /// <param name="y">Contains the y-coordinate, relative to the virtual screen, on which the event occurred.</param>
        /// <param name="timeStampMs">Contains the time stamp of the raw input event.</param>
        protected void ForwardInput(InputDeviceEvent trigger, int button, int modifiers, int x, int y, long timeStampMs)
        {
            if (IsDisposed)
            {
                return;
            }

            System.Timers.Timer filterTimer = this._filterTimer;
            if (filterTimer == null)
            {
                return;
            }

            bool buttonDownEvenKey = !this._buttonDown && trigger == InputDeviceEvent.ButtonDown;
            bool buttonUpEvenKey = this._buttonDown && trigger == InputDeviceEvent.ButtonUp && button == this._lastButton;
            bool buttonUpOddKey = this._buttonDown && trigger == InputDeviceEvent.ButtonDown && button != this._lastButton;

            if (!buttonDownEvenKey && !buttonUpEvenKey)
            {
                if (buttonUpOddKey)
                {
                    this._buttonDown = false;
                }

                return;
            }
            
            switch (trigger)
            {
                case InputDeviceEvent.ButtonDown:
                {
                    if (!this._buttonDown && this.ValidButtonRepeat(this._timeStampMs, timeStampMs))
                    {
                        this.OnRawInputEvent(new InputDeviceEventArgs(this._deviceInfo, trigger, button, modifiers, x, y));

                        this._timeStampMs = GetEventTimeStamp(DateTime.UtcNow);
                        this._buttonDown = true;
                        
                        if ((this._config.FilterOptions & InputDeviceFilterOptions.FilterOnDuration) != 0
                            && this._config.ClickPressDurationMs > 0)
                        {
                            filterTimer.Interval = this._config.ClickPressDurationMs;
                            try
                            {
                                filterTimer.Enabled = true;
                            }
                            catch (ObjectDisposedException)
                            {
                            }
                        }
                        else
                        {
                            this.OnClickEvent(new InputDeviceEventArgs(this._deviceInfo, InputDeviceEvent.ButtonClick, button, modifiers, x, y));
                        }
                    }
                    break;
                }

                case InputDeviceEvent.ButtonUp:
                {
                    if (this._buttonDown)
                    {
                        lock (this._filterLock)
                        {
                            filterTimer.Enabled = false;
                            this.OnRawInputEvent(new InputDeviceEventArgs(this._deviceInfo, trigger, button, modifiers, x, y));
                            this._timeStampMs = GetEventTimeStamp(DateTime.UtcNow);
                            this._buttonDown = false;
                        }
                    }

                    break;
                }
            }

            this._lastButton = button;
            this._lastModifiers = modifiers;
        }
        
        /// <summary>
        /// Called if the timer for duration is triggered.
        /// </summary>
        /// <param name="sender">Refers to the object that raised the event.</param>
        /// <param name="e">Refers to the event that was raised.</param>
        private void OnClickTimeout(object sender, ElapsedEventArgs e)
        {
            InputDeviceEventArgs args;
            lock (this._filterLock)
            {
                args = new InputDeviceEventArgs(this.DeviceInfo, InputDeviceEvent.ButtonClick, this._lastButton, this._lastModifiers, -1, -1);
            }

            this.OnClickEvent(args);
        }

        /// <summary>
        /// Provides the timestamp mechanism.
        /// </summary>
        /// <param name="utcNow">Contains the UTC timestamp for the current date and time.</param>
        /// <returns>A long containing the time stamp, in milliseconds, of this DateTime.</returns>
        protected static long GetEventTimeStamp(DateTime utcNow)
        {
            return utcNow.Ticks / TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// Checks if the repeat value that has passed between triggered up and down events is valid.
        /// </summary>
        /// <param name="upTime">Contains the time of last triggered up event</param>
        /// <param name="currentTime">Contains the current time and date.</param>
        /// <returns> A boolean value indication whether the check returned valid. True indicates valid.</returns>
        private bool ValidButtonRepeat(long upTime, long currentTime)
        {
            if ((this._config.FilterOptions & InputDeviceFilterOptions.FilterRepeatClicks) == 0)
            {
                return true;
            }

            return this.GetDuration(upTime, currentTime) >= this._config.ClickRepeatDurationMs;
        }

        /// <summary>
        /// Handles getting the duration between two dates and times.
        /// </summary>
        /// <param name="startTime">Refers to the initial time value.</param>
        /// <param name="currentTime">Refers to the second time value.</param>
        /// <returns>The duration in milliseconds.</returns>
        private long GetDuration(long startTime, long currentTime)
        {
            if (currentTime >= startTime)
            {
                return currentTime - startTime;
            }
            
            return (long.MaxValue - startTime) + currentTime;
        }

        /// <summary>
        /// Releases the resources associated with this object.
        /// </summary>
        /// <param name="disposing">Boolean representing if we are currently in a disposing state or not.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    this.Enabled = false;
                    if (this._filterTimer != null)
                    {
                        this._filterTimer.Enabled = false;
                        this._filterTimer.Dispose();
                        this._filterTimer = null;
                    }
                }
                
                this.IsDisposed = true;
            }
        }

        /// <summary>
        /// Raises Click events.
        /// </summary>
        /// <param name="e">Contains the event data.</param>
        private void OnClickEvent(InputDeviceEventArgs e)
        {
            this._syncContext.Send(m => this.RaiseEvent(this._Click, e), null);
        }

        /// <summary>
        /// Raises raw input events
        /// </summary>
        /// <param name="e">Contains the event data.</param>
        private void OnRawInputEvent(InputDeviceEventArgs e)
        {
            if (e.Trigger == InputDeviceEvent.Move)
            {
                this._syncContext.Post(m => this.RaiseEvent(this._RawInput, e), null);
            }
            else
            {
                this._syncContext.Send(m => this.RaiseEvent(this._RawInput, e), null);
            }
        }

        /// <summary>
        /// Checks if the object has been disposed and if so throws an ObjectDisposedException.
        /// </summary>
        /// <exception cref="System.ObjectDisposedException">Is thrown if the check returns true.</exception>
        private void CheckDisposed()
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }
        }

        /// <summary>
        /// Finalizes the and releases the resources associated with this object.
        /// Enabled will be set to false.
        /// </summary>
        ~InputDevice()
        {
            this.Dispose(false);
        }

        private void RaiseEvent(EventHandler<InputDeviceEventArgs> eventHandler, InputDeviceEventArgs e)
        {
            EventHandler<InputDeviceEventArgs> handler = eventHandler;
            if (handler != null) handler(this, e);
        }
    }
}
