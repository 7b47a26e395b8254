/*
 * Manages one eye tracker connection over two client channels: the client supplied from
 * configuration, used by Open and by the network path, and a "Gaze" client created on first use,
 * used when the current USB device is one of the known devices. OpenAsync starts a 250 ms timer.
 * Each tick picks a path from the remembered device, may look up and ping an address, and calls
 * Connect. The clients' connection-state and error events then drive the state machine and raise
 * StateChanged. State writes happen under _stateLock, while Connect, Disconnect and calibration
 * calls on a client are serialized by _connectDisconnectLock.
 */
namespace Tobii.QuavaRia.Server.EyeTracking
{
    using System;
    using System.Net.NetworkInformation;
    using System.Threading;
    using Tobii.EyeTracking;
    using Tobii.Gaze.Core;
    using Tobii.QuavaRia.Common;
    using Tobii.QuavaRia.PlatformServices.Usb;
    using Tobii.QuavaRia.Server.Platform;
    using ZalreRia.SharedComponents.IO.Usb;

    /// <summary>
    /// Connection management implementations.
    /// </summary>
    public class EyeTrackerConnection : IEyeTrackerConnection, IDisposable, IUsbDeviceAware
    {
        /// <summary>
        /// Timer period for async connection attempts. With AsyncConnectionAttemptCount at 100, the
        /// retry loop spans about 25 seconds of ticks, plus the time the pings and connects
        /// themselves take.
        /// </summary>
        private const int AsyncConnectionReconnectIntervalMillis = 250;
        /// <summary>
        /// On the network path, attempt 100 skips the ping and ends the loop as Refused, so at most
        /// 99 pings are sent. On the USB path, the 100th failed attempt sets Refused and tick 101
        /// stops the timer.
        /// </summary>
        private const int AsyncConnectionAttemptCount = 100;
        /// <summary>
        /// Per-ping timeout. A timed-out ping is retried on the next tick without being logged,
        /// while other non-success replies are logged.
        /// </summary>
        private const int PingTimeoutMillis = 100;
        /// <summary>
        /// Number of adapter scans GetRecommendedEyeTrackerAddress makes, each followed by a
        /// one-second sleep, before it falls back to the configured default address. A lookup can
        /// therefore hold a timer tick for about a minute.
        /// </summary>
        private const int AddressSearchAttemptCount = 60;
        /// <summary>
        /// The address tried when no tracker adapter reports one; the server's configuration sets
        /// it (appSettings "DefaultEyeTrackerAddress").
        /// </summary>
        private static readonly string DefaultEyeTrackerAddress =
            System.Configuration.ConfigurationManager.AppSettings["DefaultEyeTrackerAddress"] ?? "203.0.113.1";

        /// <summary>
        /// Guards _state and the serial number, model and firmware strings. StateChanged is raised
        /// only after this lock has been released.
        /// </summary>
        private readonly object _stateLock = new object();
        /// <summary>
        /// Serializes Connect, Disconnect, BeginDisconnect and LoadCalibrationFromFile calls on a
        /// client, so a calibration load or disconnect cannot interleave with a connect.
        /// OnConnectionStateChanged takes it while already holding _stateLock.
        /// </summary>
        private readonly object _connectDisconnectLock = new object();
        private readonly IDranemexPpuKeyStore _ppuKeyStore;
        private readonly IDranemexClient _dranemexClientFromConfig;
        /// <summary>
        /// Written into DranemexFactory.ExtensionName before each network connect, because the USB
        /// path switches the factory to "Gaze".
        /// </summary>
        private readonly string _dranemexClientFromConfigExtensionName;
        private readonly IErrorReportingService _errorReportingService;

        /// <summary>
        /// Only written under _stateLock, either through the State setter or directly inside a lock
        /// block.
        /// </summary>
        private EyeTrackerConnectionState _state;
        /// <summary>
        /// A null or empty value makes the pinging network path look up an address and store the
        /// result here.
        /// </summary>
        private string _address;
        private int _port;
        private string _serialNumber;
        private string _model;
        private string _firmwareVersion;
        /// <summary>
        /// Periodic timer created by OpenAsync, replaced on each OpenAsync, and set to null once
        /// disposed.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Reset to 0 by OpenAsync. The network path increments it only on ticks that pass its busy
        /// and state checks; the USB path increments it on every tick.
        /// </summary>
        private int _connectionAttemptsMade;
        /// <summary>
        /// Set while a connect is in progress. A System.Threading.Timer does not wait for a slow
        /// callback, so overlapping ticks see this flag and return at once.
        /// </summary>
        private bool _isConnecting;
        /// <summary>
        /// Set while the adapter lookup runs, which can take up to a minute, so other ticks skip
        /// the network path meanwhile.
        /// </summary>
        private bool _isRetreivingAddress;
        /// <summary>
        /// Device remembered by OpenAsync. The timer callback reads it on every tick to choose
        /// between the USB and network paths.
        /// </summary>
        private UsbDeviceInfo _currentDeviceInfo;

        // Member fields for client needed only for USB connection
        private IDranemexClient _dranemexClientGaze;

        /// <summary>
        /// Client exposed as Channel. It starts as the configuration client and is switched only
        /// through the Channel setter, so the channel events fire.
        /// </summary>
        private IDranemexClient _activeDranemexClient;
        /// <summary>
        /// Re-entrancy guard for Close, checked and set outside any lock.
        /// </summary>
        private bool _isDisconnecting;

        // Timer whose callback is running on the current thread, if any.
        [ThreadStatic]
        private static Timer _tickingTimer;
        /// <summary>
        /// Last status passed to DeviceStatusChanged, used to ignore a repeated Attached
        /// notification.
        /// </summary>
        private UsbDeviceStatus _deviceStatus;

        /// <summary>
        ///     Creates instance of EyeTrackerConnection.
        /// </summary>
        /// <param name="dranemexClientFromConfig">Tobii eyetracking client intended for use with configuration.</param>
        /// <param name="ppuKeyStore">Provides possibility to obtain a PPU key.</param>
        /// <param name="errorReportingService">Used to save/show errors.</param>
        /// <param name="dranemexExtensionName">The name of the extension being used.</param>
        public EyeTrackerConnection(
            IDranemexClient dranemexClientFromConfig,
            IDranemexPpuKeyStore ppuKeyStore,
            IErrorReportingService errorReportingService,
            string dranemexExtensionName)
        {
            // Only the three service arguments are rejected when null; dranemexExtensionName is
            // stored as given.
            if (dranemexClientFromConfig == null)
            {
                throw new ArgumentNullException("dranemexClientFromConfig");
            }

            if (ppuKeyStore == null)
            {
                throw new ArgumentNullException("ppuKeyStore");
            }

            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }

            this._dranemexClientFromConfig = dranemexClientFromConfig;
            // The configuration client's events feed the state machine for this object's whole
            // lifetime; Dispose removes these handlers.
            this._dranemexClientFromConfig.ConnectionStateChanged += this.OnConnectionStateChanged;
            this._dranemexClientFromConfig.Error += this.OnError;

            this._dranemexClientFromConfigExtensionName = dranemexExtensionName;
            // Assigned to the field rather than through Channel, so no ChannelChanging or
            // ChannelChanged event fires during construction.
            this._activeDranemexClient = dranemexClientFromConfig;

            this._ppuKeyStore = ppuKeyStore;
            this._errorReportingService = errorReportingService;

            // Device information stays empty until a connection has been opened and authorized.
            this._serialNumber = string.Empty;
            this._model = string.Empty;
            this._firmwareVersion = string.Empty;
            this.PingBeforeConnectingAsync = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to ping eye tracker device before connecting.
        /// </summary>
        /// <remarks>
        /// True by default, can be set to false to disable the ping and force a connect attempt without checking availability with a ping first.
        /// This can for instance be useful when using AsyncConnect but tracker IP address changes from time to time without notifications.
        /// </remarks>
        public bool PingBeforeConnectingAsync { get; set; }

        #region IEyeTrackerConnection Members

        /// <summary>
        ///     Raised when the connection state is changed.
        /// </summary>
        public event EventHandler<EventArgs> StateChanged;

        /// <summary>
        ///     Raised just after the client channel has been changed.
        /// </summary>
        public event EventHandler<EventArgs> ChannelChanged;

        /// <summary>
        ///     Raised just before the client channel is about to change.
        /// </summary>
        public event EventHandler<EventArgs> ChannelChanging;

        /// <summary>
        ///     Gets the state of the connection.
        /// </summary>
        public EyeTrackerConnectionState State
        {
            get
            {
                lock (this._stateLock)
                {
                    return this._state;
                }
            }

            // Does not raise StateChanged. Callers that need a notification call OnStateChanged
            // themselves after the lock is released.
            private set
            {
                lock (this._stateLock)
                {
                    this._state = value;
                }
            }
        }

        /// <summary>
        ///     Gets the tracker client that represents the current Channel.
        /// </summary>
        public IDranemexClient Channel
        {
            get
            {
                return this._activeDranemexClient;
            }

            private set
            {
                // Interface references are compared by identity. Assigning the client that is
                // already active raises no events, so reusing the cached Gaze client notifies only
                // when switching from the other client.
                if (value != this._activeDranemexClient)
                {
                    // Subscribers get ChannelChanging while the old client is still current and
                    // ChannelChanged once the new one is in place.
                    this.OnChannelChanging();

                    this._activeDranemexClient = value;

                    this.OnChannelChanged();
                }
            }
        }

        /// <summary>
        ///     Gets or sets de host name/address of the eye tracker to use.
        /// </summary>
        public string Address
        {
            get
            {
                return this._address;
            }

            set
            {
                // No validation. The value is used as is by Open and the USB path, and the network
                // path replaces null or empty with a looked-up address only when pinging is
                // enabled.
                this._address = value;
            }
        }

        /// <summary>
        ///     Gets or sets the port of the eye tracker service to use.
        /// </summary>
        /// <exception cref="ArgumentException">If value is illegal</exception>
        public int Port
        {
            get
            {
                return this._port;
            }

            set
            {
                // Zero and negative ports are rejected. The field keeps its default of 0 until a
                // valid port is assigned.
                if (value <= 0)
                {
                    throw new ArgumentException();
                }

                this._port = value;
            }
        }

        /// <summary>
        ///     Gets the serial number of the eye tracker being used. String.Empty if not available.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                // Read under _stateLock because OnConnectionStateChanged rewrites these strings
                // while holding the same lock.
                lock (this._stateLock)
                {
                    return this._serialNumber;
                }
            }
        }

        /// <summary>
        ///     Gets the model of the eye tracker being used. String.Empty if not available.
        /// </summary>
        public string Model
        {
            get
            {
                lock (this._stateLock)
                {
                    return this._model;
                }
            }
        }

        /// <summary>
        ///     Gets the firmware versiom of the eye tracker being used. String.Empty if not available.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                lock (this._stateLock)
                {
                    return this._firmwareVersion;
                }
            }
        }

        /// <summary>
        ///     Opens the connection to the eye tracker synchronously.
        /// </summary>
        public void Open()
        {
            lock (this._stateLock)
            {
                if (this._state == EyeTrackerConnectionState.Disposed)
                {
                    throw new ObjectDisposedException("EyeTrackerConnection");
                }

                // An open that is already done or under way, including one started by OpenAsync,
                // is ignored with a warning rather than an exception.
                if (this._state == EyeTrackerConnectionState.OpeningAsync ||
                    this._state == EyeTrackerConnectionState.Open ||
                    this._state == EyeTrackerConnectionState.OpenAndAuthorized)
                {
                    this._errorReportingService.LogWarn("Connection attempt ignored, because the connection is already open or in the process of being opened.");
                    return;
                }
            }

            // Always uses the configuration client with the stored address and port, not the
            // current Channel. State becomes Open only through OnConnectionStateChanged, not in
            // this method.
            try
            {
                this._errorReportingService.LogInfoFormat("Connection attempt: {0}:{1}.", this._address, this._port);
                lock (this._connectDisconnectLock)
                {
                    this._dranemexClientFromConfig.Connect(new DranemexHostName(this._address, this._port));
                }
            }
            catch (Exception e)
            {
                this._errorReportingService.LogWarn("Connection attempt failed.", e);
                // A failure is made visible as Refused and StateChanged before the exception is
                // rethrown to the caller.
                this.State = EyeTrackerConnectionState.Refused;
                this.OnStateChanged();
                throw;
            }
        }

        /// <summary>
        ///     Starts opening the connection to the eye tracker in the background.
        /// </summary>
        /// <param name="deviceInfo">The USB device to connect to, or null to keep the current one.</param>
        public void OpenAsync(UsbDeviceInfo deviceInfo)
        {
            lock (this._stateLock)
            {
                // A null device keeps the previously remembered one, so OpenAsync(null) retries on
                // the same path.
                if (deviceInfo != null)
                {
                    this._currentDeviceInfo = deviceInfo;
                }

                if (this._state == EyeTrackerConnectionState.Disposed)
                {
                    throw new ObjectDisposedException("EyeTrackerConnection");
                }

                if (this._state == EyeTrackerConnectionState.Open || this._state == EyeTrackerConnectionState.OpenAndAuthorized)
                {
                    this._errorReportingService.LogWarn("Connection attempt ignored, because the connection is already open.");
                    return;
                }

                // Unlike Open, a call during OpeningAsync restarts the attempt: the counter is
                // reset and the timer replaced.
                if (this._state == EyeTrackerConnectionState.OpeningAsync)
                {
                    this._errorReportingService.LogWarn("Connection attempt re-initialized while the connection was in the process of being opened.");
                }

                this._connectionAttemptsMade = 0;
                this._state = EyeTrackerConnectionState.OpeningAsync;
                // _stateLock is already held here; DisposeTimer takes it again, which is allowed
                // because Monitor locks are reentrant.
                this.DisposeTimer();
                // Declared as null first so the lambda can capture the variable and record the
                // timer in _tickingTimer. The first tick is due 250 ms after creation.
                Timer timer = null;
                timer = new Timer(
                    state =>
                    {
                        // Records which timer owns the callback running on this thread, so
                        // DisposeTimer called from inside the callback can tell a replaced timer
                        // from the current one.
                        _tickingTimer = timer;
                        // _currentDeviceInfo is read when the tick fires, not when the timer is
                        // created, so a device set by a later OpenAsync takes effect.
                        try
                        {
                            ((EyeTrackerConnection)state).OnTimerTick(this._currentDeviceInfo);
                        }
                        finally
                        {
                            // Cleared in finally so a thread-pool thread reused for other work
                            // does not keep a stale owning timer.
                            _tickingTimer = null;
                        }
                    },
                    this,
                    AsyncConnectionReconnectIntervalMillis,
                    AsyncConnectionReconnectIntervalMillis);
                this._timer = timer;
            }
        }

        /// <summary>
        ///     Closes the connection to the eye tracker.
        /// </summary>
        /// <param name="eyeTrackerUsbDetached">True if the eye tracker has been detached from USB.</param>
        public void Close(bool eyeTrackerUsbDetached = false)
        {
            lock (this._stateLock)
            {
                if (this._state == EyeTrackerConnectionState.Disposed)
                {
                    throw new ObjectDisposedException("EyeTrackerConnection");
                }

                // While OpeningAsync, only the state is set to Closed and no StateChanged is
                // raised. The next timer tick that reaches its state check sees the state is no
                // longer OpeningAsync and disposes the timer itself.
                if (this._state == EyeTrackerConnectionState.OpeningAsync)
                {
                    this._state = EyeTrackerConnectionState.Closed;
                    this._errorReportingService.LogInfo("Disconnect attempt ignored, because the connection is not yet opened.");
                    return;
                }

                // Refused counts as already closed here.
                if (this._state == EyeTrackerConnectionState.Closed || this._state == EyeTrackerConnectionState.Refused)
                {
                    this._errorReportingService.LogInfo("Disconnect attempt ignored, because the connection is already closed.");
                    return;
                }
            }

            // A Close that arrives while another is inside the disconnect block returns without
            // doing anything.
            if (this._isDisconnecting)
            {
                return;
            }

            this._isDisconnecting = true;
            try
            {
                // When the active client is not connected nothing is sent, and State is left to
                // the client's events.
                if (this.Channel.IsConnected)
                {
                    // Wake-on-Gaze is armed only while the tracker is still attached. An
                    // EyeTrackerException other than unknown or unsupported operation propagates
                    // out of here and skips the disconnect.
                    if (!eyeTrackerUsbDetached)
                    {
                        this._errorReportingService.LogInfo("Closing connection, activating Wake-on-Gaze");
                        this.EnabledRemoteWake(true);
                    }

                    this._errorReportingService.LogInfoFormat("Disconnect attempt, current state: {0}", this._state);
                    lock (this._connectDisconnectLock)
                    {
                        // This method never sets Closed itself; a disconnect shows up in State
                        // only through OnConnectionStateChanged.
                        this.Channel.Disconnect();
                    }
                }
            }
            finally
            {
                this._isDisconnecting = false;
            }
        }

        /// <summary>
        ///     Starts closing the connection to the eye tracker in the background.
        /// </summary>
        public void CloseAsync()
        {
            lock (this._stateLock)
            {
                if (this._state == EyeTrackerConnectionState.Disposed)
                {
                    throw new ObjectDisposedException("EyeTrackerConnection");
                }

                // Same early exit as Close: setting Closed makes the next timer tick stop the
                // timer.
                if (this._state == EyeTrackerConnectionState.OpeningAsync)
                {
                    this._state = EyeTrackerConnectionState.Closed;
                    return;
                }

                if (this._state == EyeTrackerConnectionState.Closed || this._state == EyeTrackerConnectionState.Refused)
                {
                    this._errorReportingService.LogInfoFormat("Disconnect attempt ignored, because the connection is already '{0}'.", this._state);
                    return;
                }
            }

            // Unlike Close, this neither arms Wake-on-Gaze nor checks IsConnected or the
            // re-entrancy flag.
            this._errorReportingService.LogInfo("Disconnect(async) attempt.");
            lock (this._connectDisconnectLock)
            {
                // The lock covers only the start of the disconnect. EndDisconnect runs in the
                // completion callback, whose failures are logged because no caller is waiting for
                // them.
                this.Channel.BeginDisconnect(
                    ar =>
                    {
                        try
                        {
                            this.Channel.EndDisconnect(ar);
                        }
                        catch (Exception e)
                        {
                            this._errorReportingService.LogError("Error during close of connection to tracker", e);
                        }
                    },
                    null);
            }
        }

        /// <summary>
        ///     Loads a calibration from file into the eye tracker.
        /// </summary>
        /// <param name="filePath">Path of the calibration file.</param>
        public void LoadCalibrationFromFile(string filePath)
        {
            // Goes to the current Channel with no state check, so the outcome without an open
            // connection depends on the client. The lock keeps it from overlapping a connect or
            // disconnect.
            lock (this._connectDisconnectLock)
            {
                this.Channel.LoadCalibrationFromFile(filePath);
            }
        }

        /// <summary>
        /// Disposer.
        /// </summary>
        /// <param name="disposing">Disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // With disposing false nothing is released.
            if (disposing)
            {
                // Close runs first, so Wake-on-Gaze may be armed and the client disconnected. Any
                // error is only logged, including the ObjectDisposedException that Close throws on
                // a second Dispose.
                try
                {
                    this.Close();
                }
                catch (Exception e)
                {
                    this._errorReportingService.LogWarn("Error during dispose of connection to tracker", e);
                }

                // Disposed is set before the handlers are removed, so late client events and USB
                // notifications return early instead of changing the state.
                this.State = EyeTrackerConnectionState.Disposed;
                this.DisposeTimer();
                if (this._dranemexClientFromConfig != null)
                {
                    this._dranemexClientFromConfig.ConnectionStateChanged -= this.OnConnectionStateChanged;
                    this._dranemexClientFromConfig.Error -= this.OnError;
                    this._dranemexClientFromConfig.Dispose();
                }

                // The Gaze client exists only if a USB connection was ever tried.
                if (this._dranemexClientGaze != null)
                {
                    this._dranemexClientGaze.ConnectionStateChanged -= this.OnConnectionStateChanged;
                    this._dranemexClientGaze.Error -= this.OnError;
                    this._dranemexClientGaze.Dispose();
                }
            }
        }

        /// <summary>
        /// Disposes the timer, resources used by the timer and reset it's value.  
        /// </summary>
        private void DisposeTimer()
        {
            lock (this._stateLock)
            {
                // Example: a tick of timer A is still running when OpenAsync installs timer B. If
                // that tick calls DisposeTimer, _tickingTimer is A, not B, so B survives. Calls
                // made outside any timer callback, where _tickingTimer is null, always dispose the
                // current timer.
                if (this._timer != null && (_tickingTimer == null || _tickingTimer == this._timer))
                {
                    // Stops further callbacks before disposing; a callback that is already running
                    // can still finish.
                    this._timer.Change(Timeout.Infinite, Timeout.Infinite);

                    // Dispose the timer
                    this._timer.Dispose();
                    this._timer = null;
                }
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Standard dispose pattern; there is no finalizer work to suppress beyond this.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region IUsbDeviceAware Members

        /// <summary>
        ///     Will be called when the status of an handled USB device has changed.
        /// </summary>
        /// <param name="deviceInfo">A subset of an <see cref="UsbDevice"/> instance.</param>
        /// <param name="status"><see cref="UsbDeviceStatus.Attached"/> if the device has been attached, otherwise <see cref="UsbDeviceStatus.Detached"/>.</param>
        void IUsbDeviceAware.DeviceStatusChanged(UsbDeviceInfo deviceInfo, UsbDeviceStatus status)
        {
            lock (this._stateLock)
            {
                // Notifications after disposal are dropped without updating _deviceStatus, because
                // this return happens before the try block.
                if (this._state == EyeTrackerConnectionState.Disposed)
                {
                    return;
                }
            }

            try
            {
                if (status == UsbDeviceStatus.Attached)
                {
                    // Example: two Attached notifications in a row start OpenAsync only once. A
                    // Detached notification in between resets _deviceStatus and lets the next
                    // Attached open again.
                    if (this._deviceStatus == UsbDeviceStatus.Attached)
                    {
                        this._errorReportingService.LogInfo("Ignoring USB attached event because the device is already attached.");
                        return;
                    }

                    // Passes the device on so the timer picks the USB or network path from it.
                    this.OpenAsync(deviceInfo);
                }
                else
                {
                    try
                    {
                        // Passing true skips arming Wake-on-Gaze, since the device is no longer
                        // attached.
                        this.Close(true);
                    }
                    catch (DranemexException)
                    {
                        // If we lost communication with device due to error it can't be queried for property.
                        // So we method will cause DranemexException. The it is still detached so we ignore the exception here.
                    }
                    catch (InvalidOperationException)
                    {
                        // This exception is thrown if the instance has already been disposed.
                    }
                }
            }
            finally
            {
                // Recorded in finally, so the status is stored even when OpenAsync or Close
                // throws, or when the duplicate check returns early.
                this._deviceStatus = status;
            }
        }

        #endregion

        /// <summary>
        /// Scans the network adapters for one whose description starts with either listed prefix
        /// and whose first DHCP server address is set, and returns that DHCP server address as the
        /// tracker address. A scan with no match sleeps one second and tries again, up to 60 scans,
        /// then returns the default address. _state is read here without the lock.
        /// </summary>
        private string GetRecommendedEyeTrackerAddress(bool abortIfStateIsNotOpening)
        {
            for (var attempt = 1; attempt <= AddressSearchAttemptCount; attempt++)
            {
                // With abort enabled, returns an empty string as soon as the state leaves
                // OpeningAsync, for example after Close during the lookup. The caller then sees
                // the changed state and stops the timer.
                if (abortIfStateIsNotOpening && this._state != EyeTrackerConnectionState.OpeningAsync)
                {
                    return string.Empty;
                }

                this._errorReportingService.LogInfoFormat("Searching for recommended eye tracker address ({0})...", attempt);
                foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    var dhcpServerAddresses = networkInterface.GetIPProperties().DhcpServerAddresses;
                    if (dhcpServerAddresses.Count > 0)
                    {
                        var address = dhcpServerAddresses[0].ToString();
                        // An all-zero address is treated as having no DHCP server yet; such an
                        // adapter is looked at again on the next scan.
                        if (address != "0.0.0.0" &&
                            (networkInterface.Description.StartsWith("Tobii IS Platform") ||
                             networkInterface.Description.StartsWith("Tobii IS driver")))
                        {
                            this._errorReportingService.LogInfoFormat("Found adapter: {0} with IP: {1}", networkInterface.Description, address);
                            return address;
                        }
                    }
                }

                // Up to 60 × 1 s can pass here on a timer thread, during which
                // _isRetreivingAddress makes other ticks return early.
                Thread.Sleep(1000);
            }

            this._errorReportingService.LogWarnFormat("Unable to find recommended eye tracker address, using default address: '{0}'.", DefaultEyeTrackerAddress);
            return DefaultEyeTrackerAddress;
        }

        private void OnTimerTick(UsbDeviceInfo deviceInfo)
        {
            // Any of the six listed devices uses the Gaze client over USB; any other device uses
            // the configuration client over the network.
            if (deviceInfo == PlatformKnownUsbDevices.TobiiIsPlatformUsb ||
                deviceInfo == PlatformKnownUsbDevices.TobiiEyeXController ||
                deviceInfo == PlatformKnownUsbDevices.TobiiPcEyeExplore ||
                deviceInfo == PlatformKnownUsbDevices.TobiiIs4 ||
                deviceInfo == PlatformKnownUsbDevices.TobiiIs4ISeries ||
                deviceInfo == PlatformKnownUsbDevices.TobiiIs4PcEyeMini)
            {
                this.ConnectToDranemexClientGaze();
            }
            else
            {
                this.ConnectToDranemexClient();
            }
        }

        private void ConnectToDranemexClient()
        {
            // A connect or address lookup from an earlier tick is still running, so this tick is
            // skipped and not counted as an attempt.
            if (this._isConnecting || this._isRetreivingAddress)
            {
                return;
            }

            var address = this._address;
            // The lookup happens only when pinging is enabled; with pinging off, an empty address
            // is passed to Connect as is.
            if (this.PingBeforeConnectingAsync && string.IsNullOrEmpty(address))
            {
                try
                {
                    this._isRetreivingAddress = true;
                    // Stored so later ticks reuse the address instead of scanning again. If the
                    // lookup throws, the address stays empty, which skips the ping and ends this
                    // same tick as Refused.
                    address = this.GetRecommendedEyeTrackerAddress(true);
                    this._address = address;
                }
                catch (Exception e)
                {
                    this._errorReportingService.LogWarn("Failed to get eye tracker address.", e);
                }
                finally
                {
                    this._isRetreivingAddress = false;
                }
            }

            // Also catches a Close or CloseAsync made during the lookup: the timer is stopped and
            // no attempt is counted.
            if (this._state != EyeTrackerConnectionState.OpeningAsync)
            {
                this.DisposeTimer();
                this._errorReportingService.LogInfoFormat("Connection attempt aborted, state changed to: '{0}'.", this._state);
                return;
            }

            this._errorReportingService.LogInfoFormat("Connection attempt (async): {0}:{1}.", address, this._port);
            var attempt = ++this._connectionAttemptsMade;
            // With pinging disabled the connect goes ahead at once. With pinging enabled, only a
            // successful ping or a null reply allows it.
            var canConnect = !this.PingBeforeConnectingAsync;
            // Worked case: attempts 1 to 99 ping. On attempt 100 the ping is skipped, canConnect
            // stays false, and the method falls through to Refused. An empty address skips the
            // ping on any attempt, with the same result.
            if (this.PingBeforeConnectingAsync && attempt < AsyncConnectionAttemptCount && !string.IsNullOrEmpty(address))
            {
                using (var ping = new Ping())
                {
                    try
                    {
                        var reply = ping.Send(address, PingTimeoutMillis);
                        // A non-success reply returns with the timer still running, so the next
                        // tick pings again.
                        if (reply != null && reply.Status != IPStatus.Success)
                        {
                            if (reply.Status != IPStatus.TimedOut)
                            {
                                this._errorReportingService.LogInfoFormat(
                                    "Connection attempt (async): {0}:{1}. Ping attempt #{2} responded: {3}.",
                                    address,
                                    this._port,
                                    attempt,
                                    reply.Status);
                            }

                            return;
                        }

                        canConnect = true;
                        this._errorReportingService.LogInfoFormat(
                            "Connection attempt (async): {0}:{1}. Ping #{2} responded: {3}, proceeding with connect.",
                            address,
                            this._port,
                            attempt,
                            reply != null ? reply.Status.ToString() : "nullreply");
                    }
                    catch (PingException ex)
                    {
                        this._errorReportingService.LogInfoFormat(
                            "Connection attempt (async): {0}:{1}. Ping attempt #{2} failed: {3}.",
                            address,
                            this._port,
                            attempt,
                            ex.Message);
                        // A PingException is treated like a failed ping: it is logged and retried
                        // on the next tick.
                        return;
                    }
                }
            }

            // The timer is stopped before connecting, so at most one Connect is made per OpenAsync
            // and a failed connect is not retried until OpenAsync is called again.
            this.DisposeTimer();
            if (canConnect && !this._isConnecting)
            {
                this._isConnecting = true;
                // Puts the factory's extension name back to the configured one, since the USB path
                // sets it to "Gaze".
                DranemexFactory.ExtensionName = this._dranemexClientFromConfigExtensionName;
                // Switching back to the configuration client raises the channel events only if the
                // Gaze client was active.
                this.Channel = this._dranemexClientFromConfig;
                try
                {
                    this._errorReportingService.LogInfoFormat("Connection attempt #{2}: {0}:{1}.", address, this._port, attempt);
                    // Fixed two-second pause between the ping and Connect. The state is rechecked
                    // afterwards because Close may run during the pause.
                    Thread.Sleep(2000);
                    if (this._state == EyeTrackerConnectionState.OpeningAsync)
                    {
                        lock (this._connectDisconnectLock)
                        {
                            this.Channel.Connect(new DranemexHostName(address, this._port));
                        }
                    }
                    else
                    {
                        this._errorReportingService.LogInfoFormat("Connection attempt aborted after successful ping, state changed to: '{0}'.", this._state);
                    }
                }
                catch (Exception ex)
                {
                    // A failure after Close leaves the state Closed, but StateChanged is raised in
                    // both cases.
                    if (this._state != EyeTrackerConnectionState.Closed)
                    {
                        this._errorReportingService.LogWarn("Connection attempt failed. Connection refused.", ex);
                        this.State = EyeTrackerConnectionState.Refused;
                    }
                    else
                    {
                        this._errorReportingService.LogWarn("Connection attempt failed since EyeTracker connection is closed", ex);
                    }

                    this.OnStateChanged();
                }
                finally
                {
                    this._isConnecting = false;
                }

                return;
            }

            // Reached when pinging is enabled but no ping allowed the connect: either the final
            // attempt came up, or the address was empty.
            if (!canConnect && !this._isConnecting)
            {
                this.State = EyeTrackerConnectionState.Refused;
                this.OnStateChanged();
            }
        }

        private void ConnectToDranemexClientGaze()
        {
            // Counted before the busy check, so ticks skipped while a connect is running still use
            // up attempts. Tick 101, or any state other than OpeningAsync, stops the timer.
            var attempt = ++this._connectionAttemptsMade;
            if (attempt > AsyncConnectionAttemptCount || this._state != EyeTrackerConnectionState.OpeningAsync)
            {
                this.DisposeTimer();
                return;
            }

            if (this._isConnecting)
            {
                return;
            }

            this._isConnecting = true;
            // The Gaze client is created on first use through the factory with the "Gaze"
            // extension, then kept for later attempts and for Dispose.
            DranemexFactory.ExtensionName = "Gaze";
            if (this._dranemexClientGaze == null)
            {
                this._dranemexClientGaze = DranemexFactory.CreateClient();
            }
            else
            {
                // Removes the permanent handlers added by an earlier successful connect, so they
                // are not subscribed twice when they are added again below.
                this._dranemexClientGaze.ConnectionStateChanged -= this.OnConnectionStateChanged;
                this._dranemexClientGaze.Error -= this.OnError;
            }

            this.Channel = this._dranemexClientGaze;
            // During the attempt only connected events are forwarded. Disconnect notifications
            // from failed tries therefore cannot move the state out of OpeningAsync and end the
            // retry loop.
            this._dranemexClientGaze.ConnectionStateChanged += this.OnConnectionStateChangedDuringGazeConnection;
            try
            {
                if (this._state == EyeTrackerConnectionState.OpeningAsync)
                {
                    // Only the first and last attempts are logged here, so a successful run of the
                    // 100-attempt loop adds two lines rather than one per tick.
                    if (attempt == 1 || attempt == AsyncConnectionAttemptCount)
                    {
                        this._errorReportingService.LogInfoFormat("Connection attempt #{0} via USB", attempt);
                    }

                    lock (this._connectDisconnectLock)
                    {
                        // Uses the stored address and port; this path neither looks them up nor
                        // pings them.
                        this.Channel.Connect(new DranemexHostName(this._address, this._port));
                    }
                }
                else
                {
                    this._errorReportingService.LogInfoFormat("Connection attempt #{0} aborted, state changed to: '{1}'.", attempt, this._state);
                }

                // The state is read right after Connect. It shows Open or OpenAndAuthorized only
                // if the forwarded connected event has already run OnConnectionStateChanged. On
                // success the timer stops and the permanent handlers are attached, so later
                // disconnects and errors reach the state machine.
                if (this._state == EyeTrackerConnectionState.Open || this._state == EyeTrackerConnectionState.OpenAndAuthorized)
                {
                    this.DisposeTimer();
                    this._dranemexClientGaze.ConnectionStateChanged += this.OnConnectionStateChanged;
                    this._dranemexClientGaze.Error += this.OnError;
                }
                else if (this._connectionAttemptsMade >= AsyncConnectionAttemptCount)
                {
                    // Example: after the 100th attempt that did not open, the state becomes
                    // Refused unless Close has already set Closed; StateChanged fires either way.
                    if (this._state != EyeTrackerConnectionState.Closed)
                    {
                        this._errorReportingService.LogWarn("Connection attempt failed. Connection refused.");
                        this.State = EyeTrackerConnectionState.Refused;
                    }
                    else
                    {
                        this._errorReportingService.LogWarn("Connection attempt failed since EyeTracker connection is closed");
                    }

                    this.OnStateChanged();
                }
            }
            catch (Exception ex)
            {
                this._errorReportingService.LogErrorFormat(ex, "Connection attempt #{0} failed", attempt);
                // Exceptions before the 100th attempt are logged, and the attempt is retried on
                // the next tick.
                if (attempt >= AsyncConnectionAttemptCount)
                {
                    if (this._state != EyeTrackerConnectionState.Closed)
                    {
                        this.State = EyeTrackerConnectionState.Refused;
                    }

                    this.OnStateChanged();
                }
            }
            finally
            {
                // The temporary handler is removed on every exit path, so only the permanent
                // handlers remain after a success.
                this._dranemexClientGaze.ConnectionStateChanged -= this.OnConnectionStateChangedDuringGazeConnection;
                this._isConnecting = false;
            }
        }

        private void OnConnectionStateChangedDuringGazeConnection(object sender, DranemexConnectionStateChangedEventArgs e)
        {
            // Disconnected notifications are dropped while a USB attempt runs; connected ones go
            // through the normal handler.
            if (e.IsConnected)
            {
                this.OnConnectionStateChanged(sender, e);
            }
        }

        private void OnConnectionStateChanged(object sender, DranemexConnectionStateChangedEventArgs e)
        {
            this._errorReportingService.LogInfoFormat("Eye tracker connection state changed: {0} {1}.", e.HostName, e.IsConnected);

            var stateChanged = false;
            lock (this._stateLock)
            {
                // Captured so StateChanged is raised only when the final state differs from this
                // one.
                var oldState = this._state;

                if (this._state == EyeTrackerConnectionState.Disposed)
                {
                    return;
                }

                // A disconnect keeps Refused or Faulted, so observers can still see why the
                // connection ended; any other state becomes Closed. The device strings are cleared
                // in every case.
                if (!e.IsConnected)
                {
                    // Don't overload the error states.
                    if (this._state != EyeTrackerConnectionState.Refused && this._state != EyeTrackerConnectionState.Faulted)
                    {
                        this._state = EyeTrackerConnectionState.Closed;
                    }

                    this._serialNumber = string.Empty;
                    this._model = string.Empty;
                    this._firmwareVersion = string.Empty;
                }
                else
                {
                    // Open is set first. OpenAndAuthorized is reached only after authorization and
                    // all the device reads succeed.
                    this._state = EyeTrackerConnectionState.Open;
                    // The sender is the client that raised the event; during a USB attempt this is
                    // the Gaze client.
                    var dranemexClient = (IDranemexClient)sender;

                    try
                    {
                        // Authorization is done only when the tracker reports PPU as enabled,
                        // using the key that the key store returns for that PPU info.
                        var ppuInfo = dranemexClient.GetPpuInfo();
                        if (ppuInfo.IsPpuEnabled)
                        {
                            // Searches the IPpuKeyStore for the key affiliated with the ppu key id.
                            var ppuKey = this._ppuKeyStore.GetKey(ppuInfo);

                            // Authorizes this framework to access the stream of gaze data
                            dranemexClient.Authorize(ppuInfo, ppuKey);
                        }

                        // We're not supposed to access these until connection and potential authorization is complete
                        this._serialNumber = dranemexClient.SerialNumber;
                        this._model = dranemexClient.Model;
                        this._firmwareVersion = dranemexClient.FirmwareVersion;
                        // Gaze data is requested in OnChange delivery mode once the connection is
                        // authorized.
                        dranemexClient.GazeDataDelivery = DranemexGazeDataDeliveryMode.OnChange;
                        this._state = EyeTrackerConnectionState.OpenAndAuthorized;

                        this._errorReportingService.LogInfo("Connected to eye tracker, deactivating Wake-on-Gaze");
                        // Turns off the Wake-on-Gaze that Close arms. Unsupported firmware is only
                        // logged; other remote-wake errors fall into the catch below.
                        this.EnabledRemoteWake(false);
                    }
                    catch (Exception ex)
                    {
                        this._errorReportingService.LogError("Failed to authorize connection to tracker.", ex);

                        // Any failure in this block, including one from the key store or remote
                        // wake, ends as Refused and the client is disconnected. The resulting
                        // disconnected event keeps Refused under the rule above, and errors from
                        // this disconnect are swallowed.
                        this._state = EyeTrackerConnectionState.Refused;
                        try
                        {
                            lock (this._connectDisconnectLock)
                            {
                                // This provokes another connection state changed event.
                                dranemexClient.Disconnect();
                            }
                        }
                        catch (Exception)
                        {
                            // Supress.
                        }
                    }
                }

                // Example: going from OpeningAsync through Open to OpenAndAuthorized raises
                // StateChanged once, since only the final state is compared. A disconnect while
                // Refused leaves the state unchanged, so nothing is raised.
                stateChanged = oldState != this._state;
            }

            // Raised outside _stateLock, so handlers can read State and the device properties.
            if (stateChanged)
            {
                this.OnStateChanged();
            }
        }

        private void OnError(object sender, DranemexErrorEventArgs e)
        {
            // Errors are logged at info level, with the exception attached when the client
            // supplies one.
            if (e.Exception != null)
            {
                this._errorReportingService.LogInfoFormat(e.Exception, "Eye tracker (DranemexClient) error reported: {0}.", e.ErrorDescriptor);
            }
            else
            {
                this._errorReportingService.LogInfoFormat("Eye tracker (DranemexClient) error reported: {0}.", e.ErrorDescriptor);
            }

            lock (this._stateLock)
            {
                if (this._state == EyeTrackerConnectionState.Disposed)
                {
                    return;
                }

                // Each reported error, whatever its descriptor, marks the connection Faulted and
                // raises StateChanged, even if it is already Faulted. A later disconnect event
                // keeps Faulted.
                this._state = EyeTrackerConnectionState.Faulted;
            }

            this.OnStateChanged();
        }

        private void OnStateChanged()
        {
            // The delegate is copied before the null check, so a handler removed meanwhile cannot
            // cause a call on null. Subscriber exceptions are logged so they do not escape into
            // timer or client callbacks.
            var handlers = this.StateChanged;
            if (handlers != null)
            {
                try
                {
                    handlers(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    this._errorReportingService.LogError("Error in connection state changed handler", e);
                }
            }
        }

        private void OnChannelChanging()
        {
            // Same copy-then-invoke pattern as OnStateChanged; it runs before
            // _activeDranemexClient is replaced.
            var handlers = this.ChannelChanging;
            if (handlers != null)
            {
                try
                {
                    handlers(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    this._errorReportingService.LogError("Error in client channel changing handler", e);
                }
            }
        }

        private void OnChannelChanged()
        {
            // Same pattern; it runs after the new client has been stored.
            var handlers = this.ChannelChanged;
            if (handlers != null)
            {
                try
                {
                    handlers(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    this._errorReportingService.LogError("Error in client channel changed handler", e);
                }
            }
        }

        /// <summary>
        /// Arms or disarms Wake-on-Gaze on the current Channel. Firmware that reports an unknown or
        /// unsupported operation gets a warning, and the call returns normally. Any other
        /// EyeTrackerException is logged and rethrown: in Close this skips the disconnect, and in
        /// OnConnectionStateChanged it leads to Refused. Other exception types are not caught here.
        /// </summary>
        private void EnabledRemoteWake(bool enabled)
        {
            try
            {
                if (enabled)
                {
                    this.Channel.ActivateRemoteWake();
                }
                else
                {
                    this.Channel.DeactivateRemoteWake();
                }
            }
            catch (EyeTrackerException ex) when ((ex.ErrorCode == EyeTrackerErrorCode.UnknownOperation) ||
                                                 (ex.ErrorCode == EyeTrackerErrorCode.UnsupportedOperation))
            {
                this._errorReportingService.LogWarnFormat(
                    ex,
                    "Error when trying to set Remote Wake enabled to: '{0}', the firmware does not support remote wake, message: {1}",
                    enabled,
                    ex.ErrorCode);
            }
            catch (EyeTrackerException ex)
            {
                this._errorReportingService.LogErrorFormat(
                    ex,
                    "Error when trying to set Remote Wake enabled to: '{0}', message: {1}",
                    enabled,
                    ex.ErrorCode);
                throw;
            }
        }
    }
}
