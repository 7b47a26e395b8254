/*
 * Sits between an eye tracker connection and the server's clients and UI. It opens and reopens
 * that connection in response to USB device events, connection state changes, suspend and resume,
 * and a timer that starts after a firmware upgrade. Gaze samples from the connection's channel are
 * passed to a dedicated dispatcher thread, translated there, and raised as GazeDataReceived.
 * Calibration runs in this order: Calibrate or Recalibrate, then StartCalibration, which shows a
 * window on the UI dispatcher, starts a lazily created calibration procedure and blocks on a wait
 * handle; CalibProcCompleted or CalibProcError releases that handle by clearing IsCalibrating.
 * Most channel work that stops and restarts tracking is guarded by
 * _eyeTrackerConnectionChannelLock, while file saves and loads also take _calibFileLock first.
 * Channel event subscriptions are dropped before the connection swaps channels and added again
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using ZalreRia.SharedComponents.Licensing;
using ZalreRia.SharedComponents.Logging;
using ZalreRia.SharedComponents.IO.Usb;
using Tobii.EyeTracking;
using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Presentation.Wpf;
using Tobii.EyeTracking.Presentation.Wpf.Controls;
using Tobii.EyeTracking.Utilities;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Analytics;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Platform;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.PlatformServices;
using Tobii.QuavaRia.PlatformServices.Power;
using Tobii.QuavaRia.PlatformServices.Usb;
using Tobii.QuavaRia.PlatformServices.Win32;
using Tobii.QuavaRia.Server.Input;
using Tobii.QuavaRia.Server.Platform;
using Tobii.QuavaRia.Server.Presentation;
using Tobii.QuavaRia.Utilities.Threading;
using ZalreRia.SharedComponents.Utilities;
using DranemexCalibPlane = Tobii.EyeTracking.DranemexCalibPlane;
using Tobii.EyeTracking.Extension.Gaze;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;
using Point2D = Tobii.EyeTracking.Utilities.Point2D;
using Point3D = Tobii.EyeTracking.Utilities.Point3D;
using Tobii.Gaze.Core;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    /// <summary>
    /// Handles the communication with the IDranemexClient instance. Data coming from this instance is transformed and distributed to the managed code UI. 
    /// </summary>
    public sealed class EyeTrackerManager : IEyeTrackerManager, INotifyPropertyChanged, IGazeDataProvider, IDisposable, ISystemSuspendStateAware
    {
        /// <summary>
        /// Delay before the reconnect timer's first attempt once the tracker drops its connection
        /// during a firmware upgrade.
        /// </summary>
        private const int SixtySecondsInMillis = 60 * 1000;
        /// <summary>
        /// Period of the reconnect timer after its first attempt, so attempts come at 60 s, 75 s,
        /// 90 s and so on until the tracker is back and tracking.
        /// </summary>
        private const int FifteenSecondsInMillis = 15 * 1000;

        #region Members
        /// <summary>
        /// The connection owns Channel, and that channel can be replaced; ChannelChanging and
        /// ChannelChanged move this manager's channel handlers from the old channel to the new one.
        /// </summary>
        private readonly IEyeTrackerConnection _connection;
        private readonly EyeTrackerUpgrader _firmwareUpgrader;
        private readonly IProvideSettings _settingsProvider;
        private readonly EyeTrackerSettings _eyeTrackerSettings;
        private readonly ServerSettings _serverSettings;
        private readonly IManageUserProfileCollection _userProfileManager;
        private readonly PlatformInfo _platformInfo;
        private readonly IUsbDeviceMonitor _usbDeviceMonitor;
        private readonly IInputAggregator _inputAggregator;
        private readonly IErrorReportingService _errorReportingService;
        private readonly ScreenRotationGazeDataFilter _screenRotationFilter;
        /// <summary>
        /// Gaze samples are processed and raised on this thread rather than on the channel's
        /// callback thread. Dispose shuts it down.
        /// </summary>
        private readonly Tobii.QuavaRia.Utilities.Threading.DispatcherThread _gazeDataThread;
        /// <summary>
        /// Serialises operations that stop and restart tracking or otherwise drive the channel: the
        /// CalibPlane accessors, starting a calibration, removing points, file save and load,
        /// selecting a tracker, the post-upgrade reconnect and the StartTracking call after
        /// authorisation. Calibrations hold it while they wait to finish.
        /// </summary>
        private readonly object _eyeTrackerConnectionChannelLock = new object();
        /// <summary>
        /// Created on first use by the CalibProc property and cleared by ResetCalibProc, so the
        /// next use binds a fresh procedure to whatever channel is current.
        /// </summary>
        private IDranemexCalibProc _calibProc;
        private DranemexCalibProcWindow _calibProcWindow;
        private CalibrationSettings _calibrationSettings;
        /// <summary>
        /// Settings that were in effect at the last save or load. When a calibration ends without a
        /// follow-up recalibration, CalibProcCompleted puts these back.
        /// </summary>
        private CalibrationSettings _lastSavedCalibrationSettings;
        /// <summary>
        /// Manual-reset event tied to IsCalibrating. It is reset when calibration starts and set
        /// when it ends, and StartCalibration blocks on it.
        /// </summary>
        private readonly ManualResetEvent _calibrationWaitHandle = new ManualResetEvent(false);
        private EyeTrackerInfo _eyeTrackerInfo;
        private Eye _activeEye;
        /// <summary>
        /// Plane returned by the CalibPlane getter when reading from the device fails or yields the
        /// default plane. It stays null until a plane is read or written.
        /// </summary>
        private CalibPlane _lastKnownCalibPlane;
        /// <summary>
        /// Last calibration result after CleanUpCalibration has regrouped it.
        /// LoadCalibrationFromFile sets it to null when it rejects a file.
        /// </summary>
        private IDranemexCalibData _resultData;
        /// <summary>
        /// Layout version of the calibration points. Calibrate sets it to 4, a loaded file supplies
        /// its own value, and GetStimulusPositions uses the older five-point layout only when it is
        /// 1.
        /// </summary>
        private int _calibrationFileVersion = 4;
        /// <summary>
        /// Set on the channel's thread before a sample is queued and cleared on the gaze thread
        /// after that sample is handled. Samples that arrive in between are dropped rather than
        /// queued, so at most one sample is pending.
        /// </summary>
        private bool _gazeDataRecursion;
        /// <summary>
        /// Replaces every screen coordinate of a sample while Unlicensed is true, so clients still
        /// receive samples but get no position.
        /// </summary>
        private readonly Point _nanPoint = new Point(double.NaN, double.NaN);
        private UserPositioningGuideDialog _positioningGuide;
        private readonly ISecureDesktopWatcher _secureDesktopWatcher; 
        private readonly ICalibrationBackup _calibrationBackup; 
        private readonly object _calibFileLock = new object();
        private Timer _reconnectAfterFirmwareUpgradeTimer;
        /// <summary>
        /// True while the secure desktop is showing or the session is locked. OnGazeData drops
        /// every sample while it is set.
        /// </summary>
        private bool _secureDesktopOverride = false; 
        /// <summary>
        /// Whether WindowsControl was enabled when the session locked, so that unlocking turns it
        /// back on only if locking turned it off.
        /// </summary>
        private bool _sessionLockWindowsControlEnabledState = false;
        private bool _isCalibrating;
        private ProgressDialog _progressDialog;

        /// <summary>
        /// Which image stimulus the T key shows next. Calibrate resets it so that every calibration
        /// begins on the primary image.
        /// </summary>
        private bool _isSecondStimuliSelected;

        #region Static members
        /// <summary>
        /// Time the calibration window takes to move the stimulus between points, chosen by the
        /// profile's stimulus speed.
        /// </summary>
        private static readonly Dictionary<CalibrationStimulusSpeed, TimeSpan> CalibStimuliSpeeds =
            new Dictionary<CalibrationStimulusSpeed, TimeSpan>
            {
                {CalibrationStimulusSpeed.VerySlow, TimeSpan.FromSeconds(2.5)},
                {CalibrationStimulusSpeed.Slow, TimeSpan.FromSeconds(2)},
                {CalibrationStimulusSpeed.Medium, TimeSpan.FromSeconds(1.2)},
                {CalibrationStimulusSpeed.Fast, TimeSpan.FromSeconds(0.8)},
                {CalibrationStimulusSpeed.VeryFast, TimeSpan.FromSeconds(0.6)}
            };

        /// <summary>
        /// Starting stimulus size handed to the calibration window, chosen by the profile's
        /// stimulus size.
        /// </summary>
        private static readonly Dictionary<CalibrationStimulusSize, Size> CalibStimuliSizes =
            new Dictionary<CalibrationStimulusSize, Size>
            {
                {CalibrationStimulusSize.Small, new Size(55, 55)},
                {CalibrationStimulusSize.Medium, new Size(80, 80)},
                {CalibrationStimulusSize.Large, new Size(140, 140)}
            };

        /// <summary>
        /// Stimulus positions as fractions of the calibration area, from 0 to 1 on each axis.
        /// GetStimulusPositions copies the list for the pattern, may reorder it, and then maps it
        /// into the area. FivePoint and RegularFivePoint hold the same points; they differ only for
        /// calibration files of version 1.
        /// </summary>
        private static readonly Dictionary<CalibrationPattern, List<Point2D>> CalibStimuliPoints =
            new Dictionary<CalibrationPattern, List<Point2D>>
            {
                {
                    CalibrationPattern.FivePoint,
                    new List<Point2D>
                    {
                        new Point2D(0.1, 0.1),
                        new Point2D(0.9, 0.1),
                        new Point2D(0.1, 0.9),
                        new Point2D(0.9, 0.9),
                        new Point2D(0.5, 0.5)
                    }
                },
                {
                    CalibrationPattern.OnePoint,
                    new List<Point2D>
                    {
                        new Point2D(0.5, 0.5)
                    }
                },
                {
                    CalibrationPattern.TwoPoint,
                    new List<Point2D>
                    {
                        new Point2D(0.1, 0.1),
                        new Point2D(0.9, 0.9)
                    }
                },
                {
                    CalibrationPattern.RegularFivePoint,
                    new List<Point2D>
                    {
                        new Point2D(0.1, 0.1),
                        new Point2D(0.9, 0.1),
                        new Point2D(0.1, 0.9),
                        new Point2D(0.9, 0.9),
                        new Point2D(0.5, 0.5)
                    }
                },
                {
                    CalibrationPattern.Nine,
                    new List<Point2D>
                    {
                        new Point2D(0.1, 0.1),
                        new Point2D(0.5, 0.1),
                        new Point2D(0.9, 0.1),
                        new Point2D(0.1, 0.5),
                        new Point2D(0.5, 0.5),
                        new Point2D(0.9, 0.5),
                        new Point2D(0.1, 0.9),
                        new Point2D(0.5, 0.9),
                        new Point2D(0.9, 0.9)
                    }
                }
            };
        #endregion
        #endregion

        /// <summary>
        /// Every dependency except secureDesktopWatcher must be non-null, and each null one throws
        /// ArgumentNullException. The constructor takes the current profile's calibration settings,
        /// subscribes to connection and USB events, and registers keyboard handlers that stay
        /// active until Dispose.
        /// </summary>
        public EyeTrackerManager(IEyeTrackerConnection connection,
            IProvideSettings settingsProvider,
            IManageUserProfileCollection userProfileManager,
            IErrorReportingService errorReportingService, 
            IUsbDeviceMonitor usbDeviceMonitor, 
            IInputAggregator inputAggregator, 
            ISecureDesktopWatcher secureDesktopWatcher, 
            ICalibrationBackup calibrationBackup)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            if (settingsProvider == null)
            {
                throw new ArgumentNullException("settingsProvider");
            }

            if (userProfileManager == null)
            {
                throw new ArgumentNullException("userProfileManager");
            }

            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }

            if (usbDeviceMonitor == null)
            {
                throw new ArgumentNullException("usbDeviceMonitor");
            }

            if (inputAggregator == null)
            {
                throw new ArgumentNullException("inputAggregator");
            }

            if (calibrationBackup == null)
            {
                throw new ArgumentNullException("calibrationBackup");
            }

            _eyeTrackerInfo = new EyeTrackerInfo();
            _gazeDataThread = new DispatcherThread("GazeDataThread");

            _errorReportingService = errorReportingService;
            _platformInfo = new PlatformInfo(_errorReportingService);
            _settingsProvider = settingsProvider;
            // Server and tracker settings are read once here. Later changes made through the
            // settings provider reach this instance only when it writes them itself, as
            // SelectEyeTrackerAndConnect does.
            _serverSettings = _settingsProvider.GetServerSettings();
            _eyeTrackerSettings = settingsProvider.GetEyeTrackerSettings();
            _userProfileManager = userProfileManager;
            _calibrationSettings =
                _userProfileManager.GetCurrentUserProfile().GetSettings().CalibrationSettings;
            _screenRotationFilter = new ScreenRotationGazeDataFilter(_errorReportingService);

            _connection = connection;
            // Connection-level events are subscribed once for the lifetime of the manager.
            // Channel-level events are handled separately because the channel can be replaced.
            _connection.StateChanged += OnConnectionStateChanged;
            _connection.ChannelChanging += ConnectionOnChannelChanging;
            _connection.ChannelChanged += ConnectionOnChannelChanged;

            // Hooks the channel that exists at construction, if there is one. Later channels are
            // hooked by ConnectionOnChannelChanged.
            HookConnectionChannelEvents();

            _usbDeviceMonitor = usbDeviceMonitor;
            _usbDeviceMonitor.DeviceStatusChanged += OnUsbDeviceStateChanged;

            _inputAggregator = inputAggregator;
            
            _firmwareUpgrader = new EyeTrackerUpgrader(_errorReportingService);

            // T switches between image stimuli, S steps the calibration and Escape interrupts it.
            // These handlers are removed in Dispose.
            _inputAggregator.Keyboard.AddClickHandler(System.Windows.Forms.Keys.T, OnToggleStimuli);
            _inputAggregator.Keyboard.AddClickHandler(System.Windows.Forms.Keys.S, OnStep);
            _inputAggregator.Keyboard.AddClickHandler(System.Windows.Forms.Keys.Escape, OnInterrupt);

            // The secure desktop watcher is optional. Without one, only session lock and unlock
            // set _secureDesktopOverride.
            if (secureDesktopWatcher != null)
            {
                _secureDesktopWatcher = secureDesktopWatcher;

                _secureDesktopWatcher.SecureDesktopStarted += (s, e) => { _secureDesktopOverride = true; };
                _secureDesktopWatcher.SecureDesktopStopped += (s, e) => { _secureDesktopOverride = false; };
            }

            _calibrationBackup = calibrationBackup;

            // On lock, the handler records whether WindowsControl is enabled, disables it if it
            // is, and stops gaze distribution. On unlock, gaze flows again and WindowsControl is
            // re-enabled only if the lock disabled it. Other switch reasons are ignored.
            Microsoft.Win32.SystemEvents.SessionSwitch += (sender, args) =>
            {
                switch (args.Reason)
                {
                    case Microsoft.Win32.SessionSwitchReason.SessionLock:
                        _sessionLockWindowsControlEnabledState = Client.WindowsControl.IsEnabled;
                        if (_sessionLockWindowsControlEnabledState)
                        {
                            Client.WindowsControl.IsEnabled = false;
                        }
                        _secureDesktopOverride = true;
                        break;
                    case Microsoft.Win32.SessionSwitchReason.SessionUnlock:
                        _secureDesktopOverride = false;
                        if (_sessionLockWindowsControlEnabledState)
                        {
                            Client.WindowsControl.IsEnabled = true;
                        }
                        break;
                }
            };
        }

        #region Events
        /// <summary>
        /// Event if a connection request has been refused by the eye tracker.
        /// </summary>
        public event EventHandler<EventArgs> ConnectionRefused;

        /// <summary>
        /// Event for changes in the connection to the eye tracker.
        /// </summary>
        public event EventHandler<EventArgs> ConnectionStateChanged;

        /// <summary>
        /// Event for when tracking has been started.
        /// </summary>
        public event EventHandler<EventArgs> TrackingStarted;

        /// <summary>
        /// Event for when tracking has been stopped.
        /// </summary>
        public event EventHandler<EventArgs> TrackingStopped;

        /// <summary>
        /// Event for new gaze data.
        /// </summary>
        public event EventHandler<GazeDataEventArgs> GazeDataReceived;

        /// <summary>
        /// Event for when the calibration plane has changed.
        /// </summary>
        public event EventHandler<EventArgs> CalibPlaneChanged;

        /// <summary>
        /// Event for when an immediate shutdown of the application is requested.
        /// </summary>
        public event EventHandler<EventArgs> ImmediateShutdownRequest;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the interface for communication with eye tracker.
        /// </summary>
        public IDranemexClientEvents DranemexProxy
        {
            get
            {
                // Returns whatever channel the connection holds at the moment of the call. Callers
                // that keep the reference can end up with an old channel after a channel change.
                return _connection.Channel;
            }
        }

        /// <summary>
        /// Gets the serial number of the connect eye tracker device.
        /// </summary>
        public string EyeTrackerSerialNumber
        {
            get { return _connection.SerialNumber; }
        }

        /// <summary>
        /// Gets if eye tracker client is connected to eye tracker service.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // True in either open state, whether or not the connection has been authorised.
                // Most calibration operations need IsConnectedAndAuthorized instead.
                return _connection.State == EyeTrackerConnectionState.Open ||
                       _connection.State == EyeTrackerConnectionState.OpenAndAuthorized;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the connection to the eye tracker is established and authorized.
        /// </summary>
        /// <value>
        /// <c>true</c> if the eye tracker client is connected to the eye tracker service, otherwise <c>false</c>.
        /// </value>
        public bool IsConnectedAndAuthorized
        {
            get
            {
                return _connection.State == EyeTrackerConnectionState.OpenAndAuthorized;
            }
        }

        /// <summary>
        /// Gets or sets the calibration plane.
        /// </summary>
        /// <returns>A new CalibPlane object.</returns>
        /// <exception cref="ArgumentNullException">Is thrown if value == null when setting the value.</exception>
        /// <exception cref="InvalidOperationException">Trying to get or set CalibPlane on a eye tracker that is not connected and authorized.</exception>
        public CalibPlane CalibPlane
        {
            // Throws unless the connection is authorised. It then reads the plane from the device
            // and caches it when the read succeeds. When the read fails, or the device reports the
            // default ±2 plane, it returns the cached plane, which may still be null.
            get
            {
                lock (_eyeTrackerConnectionChannelLock)
                {
                    if (!IsConnectedAndAuthorized)
                    {
                        throw new InvalidOperationException(
                            "Failed to get calibration plane, connection to tracker not open and authorized.");
                    }

                    CalibPlane calibPlane;

                    if (TryGetCalibPlaneFromConnection(_connection.Channel, out calibPlane))
                    {
                        _lastKnownCalibPlane = calibPlane;
                    }

                    return _lastKnownCalibPlane;
                }
            }

            // Private setter used by SetCalibrationPlane and SetCalibPlaneIfConnected. It refuses
            // null, an unauthorised connection, or a calibration in progress, and it writes to the
            // device only when the new plane differs from the one already there.
            private set
            {
                lock (_eyeTrackerConnectionChannelLock)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException();
                    }

                    if (!IsConnectedAndAuthorized)
                    {
                        throw new InvalidOperationException(
                            "Failed to set calibration plane, connection to tracker not open and authorized.");
                    }

                    if (IsCalibrating)
                    {
                        throw new InvalidOperationException(
                            "Failed to set calibration plane, calibration in progress." +
                            Environment.NewLine + new StackTrace());
                    }

                    // Tracking is stopped while the plane is written and restarted afterwards, all
                    // inside the lock, so no other locked operation sees tracking in between.
                    bool wasTracking = _connection.Channel.IsTracking;

                    if (wasTracking)
                    {
                        _connection.Channel.StopTracking();
                    }

                    CalibPlane previousCalibPlane;
                    bool gotPreviousCalibPlane = TryGetCalibPlaneFromConnection(_connection.Channel,
                        out previousCalibPlane);

                    Point3D lowerLeft = new Point3D(value.LowerLeftX, value.LowerLeftY, value.LowerLeftZ);
                    Point3D upperLeft = new Point3D(value.UpperLeftX, value.UpperLeftY, value.UpperLeftZ);
                    Point3D upperRight = new Point3D(value.UpperRightX, value.UpperRightY, value.UpperRightZ);
                    _errorReportingService.LogInfoFormat(
                        "Setting new calibration plane.{3}LL: {0}{3}UL: {1}{3}UR: {2}",
                        lowerLeft, upperLeft, upperRight, Environment.NewLine);

                    // The write is skipped when the device's current plane matches the new one
                    // under RoundedEquality with 0.1. In that case the cache takes the device's
                    // plane and the device is left unchanged.
                    if (!gotPreviousCalibPlane || !previousCalibPlane.RoundedEquality(value, 0.1))
                    {
                        try
                        {
                            // If the device rejects the plane, the error is logged and the cache
                            // keeps its old value. Tracking is still restarted and
                            // CalibPlaneChanged is still raised.
                            _connection.Channel.CalibPlane = new DranemexCalibPlane(lowerLeft, upperLeft, upperRight);
                            _lastKnownCalibPlane = value;
                        }
                        catch (DranemexException dranemexException)
                        {
                            _errorReportingService.LogError("Failed to set calibration plane", dranemexException);
                        }
                    }
                    else
                    {
                        _lastKnownCalibPlane = previousCalibPlane;
                        _errorReportingService.LogInfo(
                            "Tried to set calibration plane that did not differ from previous plane, skipped.");
                    }

                    if (wasTracking)
                    {
                        _connection.Channel.StartTracking();
                    }
                }

                // Raised outside the lock after every successful pass through the setter,
                // including passes where the write was skipped or failed.
                OnCalibPlaneChanged();
            }
        }

        /// <summary>
        /// Gets the firmware version of the latest calibration.
        /// </summary>
        public string CurrentCalibrationFirmwareVersion { get; private set; }

        /// <summary>
        /// Gets the calibration proc.
        /// </summary>
        private IDranemexCalibProc CalibProc
        {
            // Binds to the channel that is current on first access, hooks every procedure event,
            // and loads the points for the current settings. After ResetCalibProc, the next access
            // builds a new procedure on the new channel.
            get
            {
                if (_calibProc == null)
                {
                    _calibProc = new DranemexCalibProc(_connection.Channel);
                    _calibProc.Starting += CalibProcStarting;
                    _calibProc.Started += CalibProcStarted;
                    _calibProc.Completing += CalibProcCompleting;
                    _calibProc.Completed += CalibProcCompleted;
                    _calibProc.Error += CalibProcError;
                    _calibProc.ProcessPointCompleted += CalibProcProcessPointCompleted;
                    _calibProc.MoveToPoint += CalibProcMoveToPoint;
                    _calibProc.SetCalibPoints(GetStimulusPositions());
                }

                return _calibProc;
            }
        }

        /// <summary>
        /// Only unsubscribes and drops the reference so that events from the old procedure stop
        /// reaching this manager. It does not stop a procedure that is still running.
        /// </summary>
        private void ResetCalibProc()
        {
            if (_calibProc != null)
            {
                _calibProc.Starting -= CalibProcStarting;
                _calibProc.Started -= CalibProcStarted;
                _calibProc.Completing -= CalibProcCompleting;
                _calibProc.Completed -= CalibProcCompleted;
                _calibProc.Error -= CalibProcError;
                _calibProc.ProcessPointCompleted -= CalibProcProcessPointCompleted;
                _calibProc.MoveToPoint -= CalibProcMoveToPoint;
            }

            _calibProc = null;
        }

        /// <summary>
        /// Does nothing when there is no channel yet. Must be called exactly once per channel, or
        /// handlers would be added twice.
        /// </summary>
        private void HookConnectionChannelEvents()
        {
            if (_connection.Channel != null)
            {
                _connection.Channel.TrackingStarted += OnTrackingStarted;
                _connection.Channel.TrackingStopped += OnTrackingStopped;
                _connection.Channel.GazeData += OnGazeData;
            }
        }

        /// <summary>
        /// Must run while Channel still refers to the channel that was hooked, which is why it runs
        /// from ChannelChanging and not from ChannelChanged.
        /// </summary>
        private void UnhookConnectionChannelEvents()
        {
            if (_connection.Channel != null)
            {
                _connection.Channel.TrackingStarted -= OnTrackingStarted;
                _connection.Channel.TrackingStopped -= OnTrackingStopped;
                _connection.Channel.GazeData -= OnGazeData;
            }
        }
        #endregion

        #region Dispose pattern
        /// <summary>
        ///     Dispose pattern: http://msdn.microsoft.com/en-us/library/b1yfkh5e.aspx
        ///     Releases all resources used by the EyeTrackerManager.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Dispose pattern.
        /// </summary>
        /// <param name="disposing">
        ///     true to release both managed and unmanaged resources; false to release only unmanaged
        ///     resources.
        /// </param>
        private void Dispose(bool disposing)
        {
            // Detaches the connection and disposes it, drops the calibration procedure, removes
            // the USB and keyboard handlers, stops the gaze thread, then disposes the firmware
            // upgrader and the desktop watcher. The watcher is disposed here even though the
            // caller supplied it.
            if (disposing)
            {
                if (_connection != null)
                {
                    _connection.StateChanged -= OnConnectionStateChanged;
                    UnhookConnectionChannelEvents();
                    _connection.Dispose();
                }

                ResetCalibProc();

                _usbDeviceMonitor.DeviceStatusChanged -= OnUsbDeviceStateChanged;

                _inputAggregator.Keyboard.RemoveClickHandler(System.Windows.Forms.Keys.T, OnToggleStimuli);
                _inputAggregator.Keyboard.RemoveClickHandler(System.Windows.Forms.Keys.S, OnStep);
                _inputAggregator.Keyboard.RemoveClickHandler(System.Windows.Forms.Keys.Escape, OnInterrupt);

                // Asks the gaze dispatcher to shut down and waits up to 1000 ms for its thread. A
                // timeout is only logged and disposal continues.
                _gazeDataThread.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                if (!_gazeDataThread.Dispatcher.Thread.Join(1000))
                {
                    _errorReportingService.LogWarn(
                        "The gaze data thread did not shut down as expected. The EyeTrackerManager will proceed with disposing anyway.");
                }

                if (_firmwareUpgrader != null)
                {
                    _firmwareUpgrader.Dispose();
                }

                if (_secureDesktopWatcher != null)
                {
                    _secureDesktopWatcher.Dispose();
                }
            }
        }
        #endregion

        #region Calibration plane & EyeTrackerInfo

        /// <summary>
        /// Refuses C-Series and I-Series platforms. It computes the plane from the screen and mount
        /// geometry and assigns it through the setter, which throws if the tracker is not
        /// authorised or a calibration is running. It then rebuilds EyeTrackerInfo with the screen
        /// size read back from CalibPlane.
        /// </summary>
        public void SetCalibrationPlane(CalibPlaneParameters calibPlaneParameters)
        {
            if (_platformInfo.PlatformType == PlatformType.CSeries || _platformInfo.PlatformType == PlatformType.ISeries)
            {
                throw new InvalidOperationException("Not allowed on C-Series or I-Series devices");
            }

            CalibPlane = CalibPlaneHelper.CalculateCalibPlane(
                calibPlaneParameters.ScreenSize,
                calibPlaneParameters.Distance,
                calibPlaneParameters.Height,
                calibPlaneParameters.Angle,
                calibPlaneParameters.MountOffsetX,
                calibPlaneParameters.MountOffsetY,
                calibPlaneParameters.MountOffsetZ,
                calibPlaneParameters.MountAngle);

            // EyeTrackerInfo is refreshed only when a serial number is known, meaning a tracker
            // has identified itself.
            if (EyeTrackerSerialNumber != null)
            {
                EyeTrackerInfo = EyeTrackerInfoHelper.CreateEyeTrackerInfo(_connection.Model,
                    _connection.SerialNumber, _connection.FirmwareVersion, CalibPlaneHelper.GetScreenSizeFromCalibPlane(CalibPlane),
                    _errorReportingService);
            }
        }

        /// <summary>
        /// Quietly does nothing when the connection is not authorised, instead of letting the
        /// setter throw.
        /// </summary>
        private void SetCalibPlaneIfConnected(CalibPlane calibPlane)
        {
            if (IsConnectedAndAuthorized)
            {
                CalibPlane = calibPlane;
            }
        }

        /// <summary>
        /// Converts the device's plane into a CalibPlane. A plane that matches the default corners
        /// (-2,-2,0), (-2,2,0) and (2,2,0) under RoundedEquality with 0.1 counts as not set and
        /// gives false, as does a DranemexException. In both cases calibPlane is null.
        /// </summary>
        private bool TryGetCalibPlaneFromConnection(IDranemexClient channel, out CalibPlane calibPlane)
        {
            try
            {
                DranemexCalibPlane dranemexCalibPlane = channel.CalibPlane;
                calibPlane = new CalibPlane
                {
                    LowerLeftX = dranemexCalibPlane.LowerLeft.X,
                    LowerLeftY = dranemexCalibPlane.LowerLeft.Y,
                    LowerLeftZ = dranemexCalibPlane.LowerLeft.Z,
                    UpperLeftX = dranemexCalibPlane.UpperLeft.X,
                    UpperLeftY = dranemexCalibPlane.UpperLeft.Y,
                    UpperLeftZ = dranemexCalibPlane.UpperLeft.Z,
                    UpperRightX = dranemexCalibPlane.UpperRight.X,
                    UpperRightY = dranemexCalibPlane.UpperRight.Y,
                    UpperRightZ = dranemexCalibPlane.UpperRight.Z,
                };

                CalibPlane defaultCalibPlane = new CalibPlane
                {
                    LowerLeftX = -2d,
                    LowerLeftY = -2d,
                    LowerLeftZ = 0d,
                    UpperLeftX = -2d,
                    UpperLeftY = 2d,
                    UpperLeftZ = 0d,
                    UpperRightX = 2d,
                    UpperRightY = 2d,
                    UpperRightZ = 0d,
                };
                // A plane like (-2.04,-1.97,0), (-2,2,0), (2,2.03,0) is close enough to the
                // default to be treated as unset, assuming RoundedEquality tolerates the 0.1 it is
                // given.
                if (calibPlane.RoundedEquality(defaultCalibPlane, 0.1))
                {
                    calibPlane = null;
                }
            }
            catch (DranemexException dranemexException)
            {
                _errorReportingService.LogError("Failed to get calibration plane", dranemexException);
                calibPlane = null;
            }

            return calibPlane != null;
        }

        private void OnCalibPlaneChanged()
        {
            EventHandler<EventArgs> calibPlaneChanged = CalibPlaneChanged;
            if (calibPlaneChanged != null)
            {
                calibPlaneChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the eye tracker info: serial number, firmware version and medel name.
        /// </summary>
        /// <returns>A new EyeTrackerInfo object</returns>
        public EyeTrackerInfo EyeTrackerInfo
        {
            // The setter raises EyeTrackerInfoChanged only when the value differs from the current
            // one under ==. Assigning the same instance again raises nothing.
            get
            {
                return _eyeTrackerInfo;
            }
            set
            {
                if (_eyeTrackerInfo == value)
                {
                    return;
                }

                _eyeTrackerInfo = value;

                var tmp = EyeTrackerInfoChanged;
                tmp?.Invoke(this, new EyeTrackerInfoEventArgs(_eyeTrackerInfo));
            }
        }

        /// <summary>
        /// Event for when the eye tracker info changes.
        /// </summary>
        public event EventHandler<EyeTrackerInfoEventArgs> EyeTrackerInfoChanged;
        #endregion

        #region Connect Disconnect

        /// <summary>
        /// Gets or sets a value indicating whether the EyeTrackerManager should ignore connection
        /// attempts from the ConnectionManager.
        /// This exists to support user switch and handling eye trackers physically connected
        /// or removed while the system is in use.
        /// </summary>
        /// <remarks>
        /// The corner case to this is a eye tracker being removed from its power ono the same USB port,
        /// then this option is not supported. Windows and the driver does not notify about this corner
        /// case unfortunately.
        /// </remarks>
        public bool IgnoreConnectionAttempts { get; set; }

        /// <summary>
        /// True when the monitor reports the first-generation integrated platform device as
        /// attached. IsTrackerPresent and OpenConnection use this, and OnUsbDeviceStateChanged
        /// filters on the same devices.
        /// </summary>
        private bool IntegratedSystemConnected
        {
            get { return _usbDeviceMonitor.GetDeviceStatus(PlatformKnownUsbDevices.TobiiIsPlatform) == UsbDeviceStatus.Attached; }
        }

        private bool IntegratedSystemRev2Connected
        {
            get { return _usbDeviceMonitor.GetDeviceStatus(PlatformKnownUsbDevices.TobiiIsPlatformRev2) == UsbDeviceStatus.Attached; }
        }

        private bool IntegratedSystem2UsbConnected
        {
            get { return _usbDeviceMonitor.GetDeviceStatus(PlatformKnownUsbDevices.TobiiIsPlatformUsb) == UsbDeviceStatus.Attached; }
        }

        private bool IntegratedSystem3Connected
        {
            // True when either of the two devices in this group is attached.
            get { return _usbDeviceMonitor.GetDeviceStatus(PlatformKnownUsbDevices.TobiiEyeXController) == UsbDeviceStatus.Attached || _usbDeviceMonitor.GetDeviceStatus(PlatformKnownUsbDevices.TobiiPcEyeExplore) == UsbDeviceStatus.Attached; }
        }

        private bool IntegratedSystem4Connected
        {
            // True when any of the three devices in this group is attached. OpenConnection
            // nonetheless selects TobiiIs4 for this group whichever of the three is present.
            get { return _usbDeviceMonitor.GetDeviceStatus(PlatformKnownUsbDevices.TobiiIs4) == UsbDeviceStatus.Attached || _usbDeviceMonitor.GetDeviceStatus(PlatformKnownUsbDevices.TobiiIs4ISeries) == UsbDeviceStatus.Attached || _usbDeviceMonitor.GetDeviceStatus(PlatformKnownUsbDevices.TobiiIs4PcEyeMini) == UsbDeviceStatus.Attached; }
        }

        /// <summary>
        /// Gets a value indicating if there is an eye tracker present.
        /// </summary>
        /// <value>
        /// <c>true</c> if there is an eyetracker present, <c>false</c> otherwise.
        /// </value>
        public bool IsTrackerPresent
        {
            // Returns false whenever IgnoreConnectionAttempts is set. With tracker detection off,
            // it returns true. With detection on, C-Series, I-Series and integrated platforms need
            // at least one known USB device attached; every other platform is logged and counted
            // as present.
            get
            {
                if (IgnoreConnectionAttempts)
                {
                    _errorReportingService.LogInfo("IsTrackerPresent returns false because IgnoreConnectionAttempts is set.");
                    return false;
                }

                if (_eyeTrackerSettings.UseTrackerDetection)
                {
                    if (_platformInfo.PlatformType == PlatformType.CSeries ||
                        _platformInfo.PlatformModel == PlatformModel.Integrated ||
                        _platformInfo.PlatformModel == PlatformModel.IntegratedTouch ||
                        _platformInfo.PlatformType == PlatformType.ISeries)
                    {
                        bool _isConnected = IntegratedSystemConnected;
                        bool _isConnectedRev2 = IntegratedSystemRev2Connected;
                        bool _isConnectedUsb = IntegratedSystem2UsbConnected;
                        bool _isConnectedEyeX = IntegratedSystem3Connected;
                        bool _isConnected4 = IntegratedSystem4Connected;

                        _errorReportingService.LogInfoFormat("Using tracker detection.{0}IS attached: {1}{0}IS2 attached: {2}{0}IS2 USB attached: {3}{0}IS3 attached: {4}{0}IS4 attached: {5}", 
                            Environment.NewLine, _isConnected, _isConnectedRev2, _isConnectedUsb, _isConnectedEyeX, _isConnected4);
             
                        return _isConnected || _isConnectedRev2 || _isConnectedEyeX || _isConnectedUsb || _isConnected4;
                    }

                    _errorReportingService.LogInfoFormat("Using tracker detection. Platform: {0}.", _platformInfo.PlatformType);
                }

                return true;
            }
        }

        /// <summary>
        /// Gets or sets the preferred eye to track.
        /// </summary>
        /// <value>
        /// This value is used as a preference during tracking if both eyes are available. 
        /// </value>
        public Eye ActiveEye
        {
            // Only Both, Left and Right are accepted. Any other value is logged and ignored. Both
            // events fire only when the value actually changes, ActiveEyeChanged first and then
            // PropertyChanged.
            get
            {
                return _activeEye;
            }

            set
            {
                switch (value)
                {
                    case Eye.Both:
                    case Eye.Left:
                    case Eye.Right:
                        if (value == _activeEye)
                        {
                            break;
                        }

                        _activeEye = value;
                        EventHandler<ActiveEyeChangedEventArgs> handler = ActiveEyeChanged;
                        if (handler != null)
                        {
                            handler(this, new ActiveEyeChangedEventArgs(value));
                        }
                        OnPropertyChanged("ActiveEye");
                        break;
                    default:
                        _errorReportingService.LogWarn("Trying to set ActiveEye to an invalid value.");
                        break;
                }
            }
        }

        /// <summary>
        /// Event for when the active eye changes.
        /// </summary>
        public event EventHandler<ActiveEyeChangedEventArgs> ActiveEyeChanged;

        /// <summary>
        /// Broadcasts a request for restarting the eye tracker.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This method will only work on supported systems.
        /// </para>
        /// <para>
        /// This method is fire-and-forget and has no return value. 
        /// </para>
        /// </remarks>
        public void BroadcastEyeTrackerRestartRequest()
        {
            // Nothing is sent on platforms without a restart watchdog or while firmware is being
            // upgraded. Otherwise a registered window message is broadcast without waiting for any
            // reply.
            if (SystemSupportsEyeTrackerRestartRequest == false)
            {
                return;
            }

            // Do not send restart request while firmware is being upgraded.
            if (IsFirmwareUpgradeInProgress)
            {
                return;
            }

            _errorReportingService.LogInfo("Sending request to restart eye tracker.");

            const int postMessageIgnoreCurrentTask = 0x00000012;
            int bmSend = 0x00000008;
            // RegisterWindowMessage returns the same id to every process that registers the same
            // string, which is how the listening process recognises this broadcast.
            int restartTrackerMessage = ProcessHelper.RegisterWindowMessage(PathsAndConstants.ServerEyeTrackerRestartRequestIdentifier);

            User32.BroadcastSystemMessage(
                postMessageIgnoreCurrentTask,
                ref bmSend,
                restartTrackerMessage, 
                0,
                0);
        }
        
        /// <summary>
        /// Broadcasts a request for enabling the eye tracker driver.
        /// </summary>
        /// <remarks>
        /// This runs an executable which has enough permissions to enable the driver 
        /// if the eye tracker is present. Otherwise it does nothing.
        /// </remarks>
        public void BroadcastEnableDriverRequest()
        {
            // Unlike the restart request, this is sent on every platform and even during a
            // firmware upgrade. Only the registered identifier differs.
            _errorReportingService.LogInfo("Sending request to enable eye tracker driver.");

            const int postMessageIgnoreCurrentTask = 0x00000012;
            int bmSend = 0x00000008;
            int restartTrackerMessage = ProcessHelper.RegisterWindowMessage(PathsAndConstants.ServerEyeTrackerDriverEnableRequestIdentifier);
            
            User32.BroadcastSystemMessage(
                postMessageIgnoreCurrentTask,
                ref bmSend,
                restartTrackerMessage,
                0,
                0);
        }

        /// <summary>
        /// Gets a value indicating weather this system has a watchdog which supports 
        /// the <see cref="EyeTrackerManager.BroadcastEyeTrackerRestartRequest" /> message.
        /// </summary>
        /// <value><c>true</c> if system supports eye tracker restart request; <c>false</c> otherwise.</value>
        public bool SystemSupportsEyeTrackerRestartRequest
        {
            // C-Series needs a running listener process whose product version passes the checks
            // below. I-Series needs a watchdog process under either of two names. Every other
            // platform, and a null _platformInfo, gives false.
            get
            {
                if (_platformInfo == null)
                {
                    return false;
                }

                PlatformType platformType = _platformInfo.PlatformType;
                switch (platformType)
                {
                    case PlatformType.CSeries:
                        {
                            Process[] cSeriesProcesesses = Process.GetProcessesByName("CSeriesInputListener");
                            if (cSeriesProcesesses.Length > 0 && cSeriesProcesesses[0].MainModule != null)
                            {
                                FileVersionInfo fileVersionInfo = cSeriesProcesesses[0].MainModule.FileVersionInfo;
                                // Major, minor and build parts are compared each on their own. So
                                // 1.5.0 and 1.6.2 pass, while 1.4.9 fails on its minor part.
                                return fileVersionInfo.ProductMajorPart >= 1 && fileVersionInfo.ProductMinorPart >= 5 &&
                                       fileVersionInfo.ProductBuildPart >= 0;
                            }
                            break;
                        }
                    case PlatformType.ISeries:
                        {
                            //old naming.
                            Process[] watchdogprocess = Process.GetProcessesByName("Tobii.ISeries.EyeTrackerWatchdog");
                            int count = watchdogprocess.Length;

                            //new naming
                            watchdogprocess = Process.GetProcessesByName("TobiiPeltemex.ISeries.EyeTrackerWatchdog");

                            // The counts for both process names are added, so one instance under
                            // either name is enough.
                            return (count + watchdogprocess.Length) > 0;
                        }
                }

                return false;
            }
        }

        /// <summary>
        /// Open a new connection to the eyetriacker.
        /// </summary>
        public void OpenConnection()
        {
            // Returns without doing anything when no tracker is present. Otherwise it chooses an
            // address, a port and optionally a USB device, stores them on the connection and
            // starts an asynchronous open. Only a DranemexException is logged and rethrown.
            try
            {
                if (!IsTrackerPresent)
                {
                    _errorReportingService.LogInfo("Ignoring connection attempt, no eye tracker present");
                    return;
                }

                string address = _eyeTrackerSettings.Address;
                int port = _eyeTrackerSettings.Port;

                UsbDeviceInfo selectedUsbDevice = null;

                // With detection off, the configured address and port are used unchanged and no
                // USB device is selected.
                if (_eyeTrackerSettings.UseTrackerDetection)
                {
                    // Platforms with an internal tracker always use the local loopback address on
                    // port 4455 and never select a USB device.
                    if (_platformInfo.PlatformType == PlatformType.ISeriesPlus ||
                        _platformInfo.PlatformType == PlatformType.CSeriesPlus)
                    {
                        address = "127.0.0.1";
                        port = 4455;
                        _errorReportingService.LogInfo(
                            "Detected platform with internal tracker, overriding configured adress and port.");
                    }
                    else
                    {
                        bool isConnected = IntegratedSystemConnected;
                        bool isConnectedRev2 = IntegratedSystemRev2Connected;
                        bool isConnectedUsb = IntegratedSystem2UsbConnected;
                        bool isConnectedEyeX = IntegratedSystem3Connected;
                        bool isConnected4 = IntegratedSystem4Connected;

                        // When several devices are attached, the first match in this order wins:
                        // IS, IS rev2, IS2 USB, the EyeX group, then IS4. For example, IS2 USB
                        // together with IS4 selects TobiiIsPlatformUsb.
                        if (isConnected)
                        {
                            selectedUsbDevice = PlatformKnownUsbDevices.TobiiIsPlatform;
                        }
                        else if (isConnectedRev2)
                        {
                            selectedUsbDevice = PlatformKnownUsbDevices.TobiiIsPlatformRev2;
                        }
                        else if (isConnectedUsb)
                        {
                            selectedUsbDevice = PlatformKnownUsbDevices.TobiiIsPlatformUsb;
                        }
                        else if (isConnectedEyeX)
                        {
                            selectedUsbDevice = PlatformKnownUsbDevices.TobiiPcEyeExplore;
                        }
                        else if (isConnected4)
                        {
                            selectedUsbDevice = PlatformKnownUsbDevices.TobiiIs4;
                        }
                        
                        // IS and IS rev2 get an empty address on port 4455. The raw USB devices
                        // get the address "usb" with port 1. For example, with only an IS4
                        // attached, address becomes "usb", port 1 and the device is TobiiIs4.
                        if (isConnected || isConnectedRev2)
                        {
                            address = String.Empty;
                            port = 4455;
                            _errorReportingService.LogInfo(
                                "Detected IS unit connected, overriding configured address and port.");
                        }
                        else if (isConnectedUsb || isConnectedEyeX || isConnected4) //all the "raw" usb devices
                        {
                            address = "usb";
                            port = 1;
                        }
                    }
                }
                _errorReportingService.LogInfoFormat("Initiate connection to tracker: {0}:{1}", address, port);
                _connection.Address = address;
                _connection.Port = port;
                // Called with a null device when nothing was selected, such as on platforms with
                // an internal tracker or when detection is off.
                _connection.OpenAsync(selectedUsbDevice);
            }
            catch (DranemexException dranemexException)
            {
                _errorReportingService.LogError("Failed to initiate connection to the eye tracker.", dranemexException);
                throw;
            }
        }

        /// <summary>
        /// Close the connection to the eyetracker.
        /// </summary>
        public void CloseConnection()
        {
            // Every exception from closing is logged and swallowed, so callers cannot tell that
            // the close failed.
            try
            {
                _connection.Close(false);
            }
            catch (Exception exc)
            {
                _errorReportingService.LogError("Error during disconnect from eye tracker", exc);
            }
        }

        /// <summary>
        /// Shows the browser dialog for selecting what eye tracker to connect to, and initiates connection.
        /// </summary>
        /// <exception cref="TypeLoadException">The IDranemexClientBrowser could not be instantiated.</exception>
        public void SelectEyeTrackerAndConnect()
        {
            // The browser dialog runs modally while the channel lock is held, so every other
            // locked operation waits until the user closes it. A port of 0 reported by the chosen
            // tracker becomes 4455 before the settings are saved.
            try
            {
                lock (_eyeTrackerConnectionChannelLock)
                {
                    var dialog = new EyeTrackerBrowserWindow(DranemexFactory.CreateBrowser(), _eyeTrackerSettings.Address);

                    bool? result = dialog.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        Tobii.EyeTracking.Common.IDranemexInfo selectedItem = dialog.SelectedItem;
                        int port = selectedItem.Port;
                        if (port == 0)
                        {
                            port = 4455;
                        }
                        _eyeTrackerSettings.Address = selectedItem.HostName;
                        _eyeTrackerSettings.Port = port;
                        _settingsProvider.Update(_eyeTrackerSettings);

                        // The connection is closed only when the current channel is tracking.
                        // OpenConnection then applies the newly saved address, unless tracker
                        // detection overrides it.
                        if (_connection.Channel.IsTracking)
                        {
                            CloseConnection();
                        }
                        OpenConnection();
                    }
                }
            }
            catch (TypeLoadException tle)
            {
                _errorReportingService.LogError("Failed to initiate connection to the eye tracker.", tle);
                throw;
            }
        }
        #endregion // Connect Disconnect

        #region Property changed
        /// <summary>
        /// Event for when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handler for the OnPropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Needs a known serial number. When connected, the screen size comes from the CalibPlane
        /// getter, which throws if the connection is not authorised; when disconnected, the size is
        /// 0×0. The model is also reported to analytics.
        /// </summary>
        private void UpdateEyeTrackerInfo(bool isConnected)
        {
            if (EyeTrackerSerialNumber != null)
            {
                EyeTrackerInfo = EyeTrackerInfoHelper.CreateEyeTrackerInfo(_connection.Model, _connection.SerialNumber, _connection.FirmwareVersion, isConnected ? CalibPlaneHelper.GetScreenSizeFromCalibPlane(CalibPlane) : new Size(0, 0), _errorReportingService);
                AnalyticsManager.Instance.AddOrUpdateTrait("eyetracker_model", _connection.Model);
            }
        }

        /// <summary>
        /// Indicates if we should send gaze data to clients
        /// </summary>
        public bool DataDistributionEnabled { get; set; }

        /// <summary>
        /// When true, every gaze sample still reaches clients, but its screen gaze point and both
        /// eye points are NaN.
        /// </summary>
        public bool Unlicensed { get; set; }

        /// <summary>
        /// Runs on the channel's thread and drops the sample during a secure desktop or while an
        /// earlier sample is still pending. Otherwise it queues the work on the gaze thread, where
        /// the sample is translated for rotation and the active eye, masked if unlicensed, and
        /// raised.
        /// </summary>
        private void OnGazeData(object sender, DranemexGazeDataEventArgs e)
        {
            //Lock-out recursive calls.
            if (_gazeDataRecursion || _secureDesktopOverride)
            {
                return;
            }
            // The flag is set before queueing and cleared in the queued work's finally block, so
            // even a sample discarded because distribution is disabled clears it.
            _gazeDataRecursion = true;
            _gazeDataThread.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    if (!DataDistributionEnabled)
                    {
                        return;
                    }

                    GazeDataItem translatedData;

                    // Read for every sample, so a change to UseWeightedLeftRightAverage takes
                    // effect from the next sample onward.
                    bool useWeightedLeftRightAverage = _serverSettings.UseWeightedLeftRightAverage;

                    // On platforms that support rotation, the filter adjusts the sample for the
                    // current screen orientation. Elsewhere the sample is wrapped as it is.
                    if (_platformInfo.SupportsRotation)
                    {
                        translatedData = _screenRotationFilter.TranslateDataBasedOnScreenRotation(e.Data, ActiveEye, _errorReportingService, useWeightedLeftRightAverage);
                    }
                    else
                    {
                        translatedData = new GazeDataItem(e.Data, ActiveEye, _errorReportingService, useWeightedLeftRightAverage);
                    }

                    if (Unlicensed)
                    {
                        translatedData.ScreenGazePoint = _nanPoint;
                        translatedData.ScreenLeftEye = _nanPoint;
                        translatedData.ScreenRightEye = _nanPoint;
                    }

                    var handler = GazeDataReceived;
                    if (handler != null)
                    {
                        handler(this, new GazeDataEventArgs(translatedData));
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions from subscribers or translation are logged as warnings so the
                    // gaze thread keeps running.
                    _errorReportingService.LogWarn("Error in gaze data handler", exc);
                }
                finally
                {
                    _gazeDataRecursion = false;
                }
            }));
        }

        /// <summary>
        /// Handler for the ConnectionStateChanged event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event args, not in use.</param>
        private void OnConnectionStateChanged(object sender, EventArgs e)
        {
            // Reads the connection's state when the handler runs, not from the event, so a state
            // that changed again in the meantime is handled as the newer state. States not listed
            // here are only logged, and any exception is logged and swallowed.
            try
            {
                EyeTrackerConnectionState newConnectionState = _connection.State;
                _errorReportingService.LogInfoFormat("Connection state = {0}", newConnectionState);

                switch (newConnectionState)
                {
                    case EyeTrackerConnectionState.Refused:
                        OnConnectionRefused();
                        break;

                    // The close and reopen run together on a thread-pool item, while a running
                    // calibration is stopped right away on this thread.
                    case EyeTrackerConnectionState.Faulted:
                        _errorReportingService.LogError("Connection to eye tracker terminated by error condition.");
                        try
                        {
                            // The reconnect follows the close in the same work item, so the close
                            // cannot end the new connection.
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                _connection.Close(false);
                                if (IsTrackerPresent)
                                {
                                    // Reopens with no USB device selected, keeping the address and
                                    // port already on the connection, and only when a tracker
                                    // still counts as present.
                                    _connection.OpenAsync(null);
                                }
                                else
                                {
                                    _errorReportingService.LogInfo("No tracker present, ignoring automatic reconnect");
                                }
                            });
                            // Clearing IsCalibrating sets the wait handle, which releases the
                            // thread blocked in StartCalibration.
                            if (IsCalibrating)
                            {
                                CalibProc.Stop();
                                ResetCalibProc();
                                CloseCalibProcWindow();
                                HideCalculationsProgressDialog();
                                IsCalibrating = false;
                            }

                        }
                        catch (Exception exception)
                        {                            
                            _errorReportingService.LogError("Error happens when stopping calibration.", exception);
                        }
                        break;

                    case EyeTrackerConnectionState.OpenAndAuthorized:
                        _errorReportingService.LogInfo(
                            "Connection is open and authorized - updating eye tracker information");
                        // Refreshes tracker info first, because the lookup of a known plane and
                        // the unknown-model check both read EyeTrackerInfo.
                        UpdateEyeTrackerInfo(true);
                        bool hasSetCalibPlane = false;
                        bool keepGoing = true;
                        // A plane known for this platform and model is written to the tracker, and
                        // the setter raises CalibPlaneChanged. Otherwise CalibPlaneChanged is
                        // raised directly, so listeners are told once on either path.
                        CalibPlane knownCalibPlane = CalibPlaneHelper.GetKnownCalibPlane(_platformInfo, EyeTrackerInfo);
                        if (knownCalibPlane != null)
                        {
                            SetCalibPlaneIfConnected(knownCalibPlane);
                            hasSetCalibPlane = true;
                        }
                        else if (string.IsNullOrEmpty(EyeTrackerInfo.ProductName))
                        {
                            _errorReportingService.LogWarn("Unknown eye tracker model connected");
                            keepGoing = false;
                        }

                        if (!hasSetCalibPlane)
                        {
                            OnCalibPlaneChanged();
                        }

                        OnConnectionStateChanged();

                        // Times how long the lock takes to acquire. A wait longer than 5 ms means
                        // another locked operation held tracking control and is logged as a
                        // warning.
                        DateTime timeBeforeLockAttempt = DateTime.Now;

                        lock (_eyeTrackerConnectionChannelLock)
                        {
                            TimeSpan msToWaitBeforeGettingLock = DateTime.Now.Subtract(timeBeforeLockAttempt);
                            if (msToWaitBeforeGettingLock > new TimeSpan(0, 0, 0, 0, 5))
                            {
                                _errorReportingService.LogWarnFormat(
                                    "Start tracking was delayed for {0} ms by another method controling the tracking state",
                                    msToWaitBeforeGettingLock.TotalMilliseconds);
                            }
                            ///  FW/Tracker WILL sometimes ignore this call and report "Please enable user presence" if another view is active at the time of authentication
                            ///  Make sure to start tracking when some view gets enabled if necessary 
                            _errorReportingService.LogInfoFormat(
                                "Start tracking, current local state: {0}, current connection state: {1}",
                                newConnectionState, _connection.State);
                            // The state is checked again because handlers of the events raised
                            // above may have closed the connection in the meantime.
                            if (IsConnectedAndAuthorized && keepGoing) // a previous messagebox could disconnect the tracker
                            {
                                _connection.Channel.StartTracking();
                            }

                        }
                        break;

                    // Listeners are told first, then tracker info is rebuilt with a 0×0 screen
                    // size, because CalibPlane cannot be read without a connection.
                    case EyeTrackerConnectionState.Closed:
                        OnConnectionStateChanged();
                        UpdateEyeTrackerInfo(false);
                        break;
                }
            }
            catch (Exception exc)
            {
                _errorReportingService.LogError("Error in connection state changed handler", exc);
            }
        }

        /// <summary>
        /// Handler for the <see cref="EyeTrackerConnection.ChannelChanging"/> event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="eventArgs">See <see cref="EventArgs.Empty"/></param>
        private void ConnectionOnChannelChanging(object sender, EventArgs eventArgs)
        {
            // Removes the handlers while Channel still refers to the outgoing channel.
            UnhookConnectionChannelEvents();
        }

        /// <summary>
        /// Handler for the <see cref="EyeTrackerConnection.ChannelChanged"/> event.
        /// This method will cancel any running calibration.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="eventArgs">See <see cref="EventArgs.Empty"/></param>
        private void ConnectionOnChannelChanged(object sender, EventArgs eventArgs)
        {
            // Drops the procedure bound to the old channel, refreshes the firmware upgrader and,
            // if track status is showing, hides and shows it again so it uses the new channel. The
            // new channel is hooked last.
            ResetCalibProc();
            _firmwareUpgrader.ReCreateFirmwareUpgrader();
            if(IsTrackStatusVisible)
            {
                HideTrackStatus();
                ShowTrackStatus();
            }
            HookConnectionChannelEvents();
        }

        #region Firmware upgrade

        /// <summary>
        /// Event for when a firmware upgrade process is started.
        /// </summary>
        /// <remarks>
        /// Will not be fired if <see cref="CanUpgradeFirmware"/> is false.
        /// </remarks>
        public event EventHandler<FirmwareUpgradeStartedEventArgs> FirmwareUpgradeStarted
        {
            // The subscription is forwarded to the upgrader, so subscribers attach to the
            // upgrader's event directly.
            add { _firmwareUpgrader.FirmwareUpgradeStarted += value; }
            remove { _firmwareUpgrader.FirmwareUpgradeStarted -= value; }
        }

        /// <summary>
        /// Event for progress while a firmware upgrade is in progress.
        /// </summary>
        /// <remarks>
        /// Will not be fired if <see cref="CanUpgradeFirmware"/> is false.
        /// </remarks>
        public event EventHandler<FirmwareUpgradeProgressEventArgs> FirmwareUpgradeProgress
        {
            add { _firmwareUpgrader.FirmwareUpgradeProgress += value; }
            remove { _firmwareUpgrader.FirmwareUpgradeProgress -= value; }
        }

        /// <summary>
        /// Event for when a firmware upgrade process has ended.
        /// </summary>
        /// <remarks>
        /// Will not be fired if <see cref="CanUpgradeFirmware"/> is false.
        /// </remarks>
        public event EventHandler<FirmwareUpgradeEndedEventArgs> FirmwareUpgradeEnded
        {
            add { _firmwareUpgrader.FirmwareUpgradeEnded += value; }
            remove { _firmwareUpgrader.FirmwareUpgradeEnded -= value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can update firmware.
        /// </summary>
        /// <c>true</c> if this instance can update firmware; otherwise, <c>false</c>.
        public bool CanUpgradeFirmware
        {
            // Also needs an open connection, whether or not it is authorised.
            get { return _firmwareUpgrader.CanUpgradeFirmware && IsConnected; }
        }

        /// <summary>
        /// Gets a value indicating whether [firmware upgrade is in progress].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [firmware upgrade is in progress]; otherwise, <c>false</c>.
        /// </value>
        public bool IsFirmwareUpgradeInProgress
        {
            // True only when upgrading is possible and an upgrade is running. The restart
            // broadcast checks this.
            get { return _firmwareUpgrader.CanUpgradeFirmware && _firmwareUpgrader.IsFirmwareUpgradeInProgress; }
        }

        /// <summary>
        /// Initiates a firmware upgrade. Equivalent of DranemexClient.BeginFirmwareUpgrade.
        /// </summary>
        /// <param name="firmwareFilePath">The firmware file path.</param>
        /// <remarks>
        /// The IsConnectedAndAuthorized property is true after the upgrade process has finished.
        /// Methods that are touching the communication layer should not be called until 
        /// the firmware upgrade has completed, progress or result can be subscribed to 
        /// via the different FirmwareUpgrade events.
        /// </remarks>
        public void BeginFirmwareUpgrade(string firmwareFilePath)
        {
            // Once the upgrade starts, the next connection state change on the current channel
            // starts the reconnect sequence.
            _firmwareUpgrader.BeginFirmwareUpgrade(_connection, firmwareFilePath);
            _connection.Channel.ConnectionStateChanged +=
                ChannelOnConnectionStateChangedForFirmwareUpgrade;
        }

        /// <summary>
        /// Handles exactly one state change and unsubscribes straight away. When the change is a
        /// disconnect, it starts a timer that retries connecting first after 60 s and then every 15
        /// s.
        /// </summary>
        private void ChannelOnConnectionStateChangedForFirmwareUpgrade(object sender, DranemexConnectionStateChangedEventArgs e)
        {
            _connection.Channel.ConnectionStateChanged -= ChannelOnConnectionStateChangedForFirmwareUpgrade;

            if (e.IsConnected)
            {
                //Suspect this can't happen.
                return;
            }

            _reconnectAfterFirmwareUpgradeTimer = new Timer(
                ReconnectAfterFirmwareUpgradeCallback, 
                null, 
                SixtySecondsInMillis, 
                FifteenSecondsInMillis);
        }

        /// <summary>
        /// Runs on a timer thread. The timer is disposed once the tracker is connected and
        /// tracking; until then every tick calls OpenConnection, which itself returns early while
        /// no tracker is present.
        /// </summary>
        private void ReconnectAfterFirmwareUpgradeCallback(object state)
        {
            lock (_eyeTrackerConnectionChannelLock)
            {
                if (IsConnected && _connection.Channel.IsTracking)
                {
                    _reconnectAfterFirmwareUpgradeTimer.Dispose();
                    return;
                }

                OpenConnection();
            }
        }
        #endregion
        #region Track Status

        /// <summary>
        /// Interrupt event for showing track status window.
        /// </summary>
        public event EventHandler<ShowTrackStatusEventArgs> ShowTrackStatusWindow;

        /// <summary>
        /// Interrupt event for hiding track status window.
        /// </summary>
        public event EventHandler<EventArgs> HideTrackStatusWindow;
        /// <summary>
        /// Uses the track status settings stored in the current user profile.
        /// </summary>
        public void ShowTrackStatus()
        {
            TrackStatusSettings settings = _userProfileManager.GetCurrentUserProfile().GetSettings().TrackStatusSettings;
            ShowTrackStatus(settings);
        }

        /// <summary>
        /// Show track status window with specific location and size.
        /// </summary>
        /// <param name="location">The upper left corner of the track status window.</param>
        /// <param name="size">The size of track status window.</param>
        public void ShowTrackStatus(Point location, Size size)
        {
            // Changes the area and turns off persisted size and location on the settings object
            // obtained from the profile, then shows the window with it.
            TrackStatusSettings newSettings = _userProfileManager.GetCurrentUserProfile().GetSettings().TrackStatusSettings;

            newSettings.TrackStatusArea = new Rect(location, size);
            newSettings.UsePersistedSizeAndLocation = false;
            ShowTrackStatus(newSettings);
        }

        /// <summary>
        /// Show track status window with specific settings.
        /// </summary>
        /// <param name="settings">The settings of track status window.</param>
        public void ShowTrackStatus(TrackStatusSettings settings)
        {
            // IsTrackStatusVisible becomes true even when nothing handles the event, so
            // ConnectionOnChannelChanged will later hide and show the window again anyway.
            ShowTrackStatusEventArgs eventArgs = new ShowTrackStatusEventArgs(settings);

            //If there's no one listens to the 'ShowTrackStatusWindow' event, then the track status window can't be shown. 
            EventHandler<ShowTrackStatusEventArgs> handler = ShowTrackStatusWindow;
            if (handler != null)
            {
                handler(this, eventArgs);
            }

            IsTrackStatusVisible = true;
        }


        /// <summary>
        /// Sets IsTrackStatusVisible to false whether or not anything handled the event.
        /// </summary>
        public void HideTrackStatus()
        {
            EventHandler<EventArgs> handler = HideTrackStatusWindow;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }

            IsTrackStatusVisible = false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether it is allowed to show the track status window. 
        /// </summary>
        /// <value><c>true</c> if is visible; otherwise, <c>false</c>.</value>
        public bool IsTrackStatusVisible { get; set; }

        #endregion
        #region Calibration Events

        public event EventHandler<CalibResultDialogEventArgs> ShowCalibResultDialog;
        public event EventHandler<CalibrationStateChangedEventArgs> CalibrationStateChanged;
        public event EventHandler<EventArgs> CalibrationStarted;
        public event EventHandler<EventArgs> CalibrationCalculationStarted;
        public event EventHandler<CalibrationNextPointEventArgs> CalibrationMoveToNextPoint;
        public event EventHandler<CalibrationFinishedEventArgs> CalibrationFinished;
        public event EventHandler<CalibrationChangedEventArgs> CalibrationChanged;
        public event EventHandler<CalibrationFileEventArgs> CalibrationSaved;
        public event EventHandler<CalibrationFileEventArgs> CalibrationLoaded;

        /// <summary>
        /// Built anew on every read. It reads CalibPlane, so it throws when the connection is not
        /// authorised.
        /// </summary>
        public CalibrationResult CurrentCalibration
        {
            get { return CalibrationDataConverter.CreateCalibResultData(_resultData, CalibPlane, EyeTrackerInfo, _errorReportingService); }
        }

        /// <summary>
        /// The setter resets the wait handle before marking calibration as running and sets it
        /// after marking it stopped, so a waiter released by the handle always sees false.
        /// CalibrationStateChanged fires on every assignment, even when the value does not change.
        /// </summary>
        public bool IsCalibrating
        {
            get { return _isCalibrating; }
            private set
            {
                if (value)
                {
                    _calibrationWaitHandle.Reset();
                }

                _isCalibrating = value;

                if (value == false)
                {
                    //Done with calibration
                    _calibrationWaitHandle.Set();
                }
                
                OnCalibrationStateChanged(value);
            }
        }
        #endregion


        /// <summary>
        /// Sets the calibration settings and updates sets the calibration points.
        /// </summary>
        /// <param name="settings">The new calibration settings.</param>
        /// <param name="isEyeTrackerCoordinates">True if calibration area is specified in eye tracker coordinates, false for screen coordinates.</param>
        /// <exception cref="InvalidOperationException">Calibration in progress.</exception>
        public void SetCalibrationSettings(CalibrationSettings settings, bool isEyeTrackerCoordinates)
        {
            // Throws while a calibration runs. Otherwise it converts the area, then pushes the
            // points, manual stepping and randomisation to the procedure, creating one if none
            // exists.
            if (IsCalibrating)
            {
                throw new InvalidOperationException("Calibration is already in progress" + Environment.NewLine + new StackTrace());
            }

            _calibrationSettings = ToEyeTrackerCoordinates(settings, isEyeTrackerCoordinates);
            CalibProc.SetCalibPoints(GetStimulusPositions());
            CalibProc.UseManualStep = _calibrationSettings.UseManualStepping;
            CalibProc.RandomizePoints = _calibrationSettings.RandomizePoints;
        }

        /// <summary>
        /// When the area is given in screen coordinates and the screen is rotated 180°, the area is
        /// mirrored on both axes. For example X=0.1, Y=0.2, W=0.5, H=0.6 becomes X=1-0.5-0.1=0.4,
        /// Y=1-0.6-0.2=0.2. The object passed in is changed in place and returned.
        /// </summary>
        private CalibrationSettings ToEyeTrackerCoordinates(CalibrationSettings settings, bool isEyeTrackerCoordinates)
        {
            if (!isEyeTrackerCoordinates && _platformInfo.SupportsRotation)
            {
                try
                {
                    if (ScreenUtilities.ScreenRotation == 180)
                    {
                        Rect calibrationArea = settings.CalibrationArea;
                        settings.CalibrationArea = new Rect(
                            1 - calibrationArea.Width - calibrationArea.X,
                            1 - calibrationArea.Height - calibrationArea.Y,
                            calibrationArea.Width,
                            calibrationArea.Height);
                    }
                }
                catch (PlatformServicesException platformServicesException)
                {
                    // If the rotation cannot be read, the area is left as given and the error is
                    // logged.
                    _errorReportingService.LogError("Unable to retreive screen rotation.", platformServicesException);
                }
            }

            return settings;
        }

        /// <summary>
        /// Gets the calibration settings.
        /// </summary>
        /// <returns>A new CalibrationSettings object.</returns>
        public CalibrationSettings CalibrationSettings
        {
            get { return _calibrationSettings; }
        }

        /// <summary>
        /// Starts a new calibration using the DranemexCalibProc.
        /// </summary>
        /// <param name="settings">The calibration settings to use while re-calibrating.</param>
        /// <exception cref="InvalidOperationException">No connection.</exception>
        /// <exception cref="InvalidOperationException">Calibration in progress.</exception>
        public void Calibrate(CalibrationSettings settings)
        {
            // Holds the channel lock from validation right through StartCalibration's wait, so the
            // caller is blocked until the calibration completes or fails.
            lock (_eyeTrackerConnectionChannelLock)
            {
                if (settings == null)
                {
                    throw new ArgumentNullException("settings");
                }

                if (!IsConnectedAndAuthorized)
                {
                    throw new InvalidOperationException("No connection, unable to start calibration");
                }

                if (IsCalibrating)
                {
                    throw new InvalidOperationException("Calibration is already in progress" + Environment.NewLine + new StackTrace());
                }

                // A new calibration always uses the version 4 point layout, even when a version 1
                // file was loaded before.
                _calibrationFileVersion = 4;
                // The settings are in screen coordinates here, so they are mirrored when the
                // screen is rotated 180°.
                SetCalibrationSettings(settings, false);
                ShowDialogOnError = _calibrationSettings.ShowErrorDialog;
                ShowResultDialogOnCompletion = _calibrationSettings.ShowResultDialog;

                // Every new calibration begins on the primary image stimulus.
                _isSecondStimuliSelected = false;
                StartCalibration(false);
            }
        }

        /// <summary>
        /// A recalibration is refused, with only a warning logged, when the tracker's firmware may
        /// not change the existing calibration. If the window cannot be created, it returns early;
        /// ShowCalibrationWindow has already raised CalibrationFinished in that case.
        /// </summary>
        private void StartCalibration(bool isRecalibration)
        {
            //If we are not allowed to modify the previous calibration we should also not allow
            //mixing of points from earlier (lower firmware) revisions.
            if (isRecalibration && !EyeTrackerInfoHelper.IsCalibrationModificationAllowed(EyeTrackerSerialNumber, EyeTrackerInfo.FirmwareVersion, CurrentCalibrationFirmwareVersion))
            {
                _errorReportingService.LogWarnFormat("Re-calibration of a calibration done on firmware '{0}', when the eye tracker firmware is '{1}' is not possible", EyeTrackerInfo.FirmwareVersion, CurrentCalibrationFirmwareVersion);
                return;
            }
            
            lock (_eyeTrackerConnectionChannelLock)
            {
                ShowCalibrationWindow();
                if (_calibProcWindow == null)
                {
                    return;
                }

                _errorReportingService.LogInfo("Calibration process starting...");

                // Must be set before the procedure starts so that the wait handle is reset before
                // any completion handler can set it.
                IsCalibrating = true;
               
                AnalyticsManager.Instance.Record(AnalyticsEvent.CalibrationStarted, new Dictionary<string, string>
                {
                    {"points", _calibrationSettings.Pattern.ToString()}, 
                    {"stepthrough", _calibrationSettings.UseManualStepping.ToString()},
                    {"recalibrating", isRecalibration.ToString()}
                });

                CalibProc.Start(isRecalibration);
                // The first Step moves the procedure to its first point. Later steps come from the
                // procedure itself or from the S key.
                CalibProc.Step();
                
                // Blocks until IsCalibrating turns false, which happens in CalibProcCompleted,
                // CalibProcError or the Faulted connection handling.
                _calibrationWaitHandle.WaitOne();
                _errorReportingService.LogInfo("Calibration ended");
            }
        }

        /// <summary>
        /// Runs on the UI thread, calling itself there synchronously when needed. It closes a
        /// visible old window and creates a new one. If creation throws InvalidOperationException,
        /// such as for a bad stimulus URI, the window stays null and CalibrationFinished reports
        /// NoStimuliSelected.
        /// </summary>
        private void ShowCalibrationWindow()
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new Action(ShowCalibrationWindow));
                return;
            }

            try
            {
                if (_calibProcWindow != null && _calibProcWindow.IsVisible)
                {
                    _calibProcWindow.Close();
                }

                CreateCalibProcWindow();
            }
            catch (InvalidOperationException exc)
            {
                _errorReportingService.LogError("CreateCalibProcWindow failed.", exc);
                _calibProcWindow = null;
                OnCalibrationFinished(new CalibrationFinishedEventArgs(CalibrationOperationOutcome.NoStimuliSelected, _calibrationSettings.ShowErrorDialog));
                return;
            }

            if (_calibProcWindow != null)
            {
                _calibProcWindow.Show();
            }
        }

        /// <summary>
        /// Recalibrates the specified points for recalibration, using specific settings.
        /// </summary>
        /// <param name="settings">The calibrations settings to use while re-calibrating.</param>
        /// <param name="targetPointsForRecalibration">The target points for re-calibration</param>
        public void RecalibrateWithSettings(CalibrationSettings settings, IEnumerable<Point> targetPointsForRecalibration)
        {
            // Forces the area and pattern to those of the current calibration so the recalibrated
            // points line up with the earlier ones. The only setting that changes between rounds
            // is whether the result dialog is shown. An empty point list returns without doing
            // anything.
            lock (_eyeTrackerConnectionChannelLock)
            {
                if (_calibrationSettings == null)
                {
                    throw new InvalidOperationException("Cannot re-calibrate unless a calibration has been carried out first.");
                }

                if (settings == null)
                {
                    throw new InvalidOperationException("Cannot re-calibrate without calibration settings.");
                }

                if (!IsConnectedAndAuthorized)
                {
                    throw new InvalidOperationException("No connection, unable to start calibration");
                }

                if (IsCalibrating)
                {
                    throw new InvalidOperationException("Calibration is already in progress" + Environment.NewLine + new StackTrace());
                }

                // Count() enumerates the sequence here, and Select below enumerates it a second
                // time.
                if (targetPointsForRecalibration.Count() == 0)
                {
                    return;
                }
                //These settings can not be changed between re-calibrations. ever
                settings.CalibrationArea = CalibrationSettings.CalibrationArea;
                settings.Pattern = CalibrationSettings.Pattern;

                //this can
                ShowResultDialogOnCompletion = settings.ShowResultDialog;

                // The settings are treated as already in tracker coordinates, so an area taken
                // from an earlier calibration is not mirrored a second time.
                SetCalibrationSettings(settings, true);
                Point2D[] targetPoints =
                    targetPointsForRecalibration.Select(p => new Point2D(p.X, p.Y)).ToArray();
                CalibProc.SetRecalibPoints(targetPoints);

                StartCalibration(true);
            }
        }

        /// <summary>
        /// Starts recalibration.
        /// </summary>
        /// <param name="targetPointsForRecalibration">The target points for re-calibration</param>
        /// <exception cref="InvalidOperationException">No connection.</exception>
        /// <exception cref="InvalidOperationException">Calibration in progress.</exception>
        public void Recalibrate(IEnumerable<Point> targetPointsForRecalibration)
        {
            // Recalibrates the given points using the current settings unchanged. Checks and the
            // run share one hold of the lock, as in Calibrate.
            lock (_eyeTrackerConnectionChannelLock)
            {
                if (_calibrationSettings == null)
                {
                    throw new InvalidOperationException("Cannot re-calibrate unless a calibration has been carried out first.");
                }

                if (!IsConnectedAndAuthorized)
                {
                    throw new InvalidOperationException("No connection, unable to start calibration");
                }

                if (IsCalibrating)
                {
                    throw new InvalidOperationException("Calibration is already in progress" + Environment.NewLine + new StackTrace());
                }

                if (targetPointsForRecalibration.Count() == 0)
                {
                    return;
                }

                Point2D[] targetPoints =
                    targetPointsForRecalibration.Select(p => new Point2D(p.X, p.Y)).ToArray();
                CalibProc.SetRecalibPoints(targetPoints);

                StartCalibration(true);
            }
        }

        /// <summary>
        /// Starts removal of point(s) from the current calibration.
        /// </summary>
        /// <param name="targetPointsToBeRemoved">The target points to be removed.</param>
        /// <exception cref="InvalidOperationException">No connection.</exception>
        /// <exception cref="InvalidOperationException">Calibration in progress.</exception>
        public void RemovePoints(IEnumerable<Point> targetPointsToBeRemoved)
        {
            // Checks run without the lock. CalibrationStarted is raised right away, and the actual
            // work runs asynchronously through the delegate's BeginInvoke, so this call returns
            // before any points are removed.
            if (_calibrationSettings == null)
            {
                throw new InvalidOperationException("Cannot re-calibrate unless a calibration has been carried out first.");
            }

            if (!IsConnectedAndAuthorized)
            {
                throw new InvalidOperationException("No connection, unable to start calibration");
            }

            if (IsCalibrating)
            {
                throw new InvalidOperationException("Calibration is already in progress" + Environment.NewLine + new StackTrace());
            }

            //If we are not allowed to modify the previous calibration we can not remove points.
            if (!EyeTrackerInfoHelper.IsCalibrationModificationAllowed(EyeTrackerSerialNumber, EyeTrackerInfo.FirmwareVersion, CurrentCalibrationFirmwareVersion))
            {
                _errorReportingService.LogWarnFormat("Removal of points on a calibration done on firmware '{0}', when the eye tracker firmware is '{1}' is not possible", EyeTrackerInfo.FirmwareVersion, CurrentCalibrationFirmwareVersion);
                return;
            }
            
            CalibProcStarting(this, EventArgs.Empty);

            Point2D[] targetPoints = targetPointsToBeRemoved.Select(p => new Point2D(p.X, p.Y)).ToArray();

            Action<Point2D[]> action = RemovePointsThreadProc;
            action.BeginInvoke(targetPoints, null, null);
        }

        /// <summary>
        /// Inside the lock: stop tracking, show progress, enter the calibration context, remove the
        /// points and recompute. The finally block always leaves the context, reloads and regroups
        /// the data, hides progress, clears IsCalibrating and restarts tracking if it was on.
        /// Saving and notifying happen after the lock is released.
        /// </summary>
        private void RemovePointsThreadProc(Point2D[] targetPointsToBeRemoved)
        {
            // Starts as true so that, if reading IsTracking throws a DranemexException, the
            // finally block still calls StartTracking.
            bool wasTracking = true;
            DranemexException exception = null;
            lock (_eyeTrackerConnectionChannelLock)
            {
                try
                {
                    wasTracking = _connection.Channel.IsTracking;
                    if (wasTracking)
                    {
                        _connection.Channel.StopTracking();
                    }

                    ShowCalculationsProgressDialog();
                    _connection.Channel.EnterCalibrationContext(true);

                    _connection.Channel.RemoveCalibrationPoints(targetPointsToBeRemoved);

                    _connection.Channel.ComputeCalibration();
                }
                catch (DranemexException activateException)
                {
                    _errorReportingService.LogError("EyeTracker.RemovePoints failed.", activateException);
                    exception = activateException;
                }
                finally
                {
                    _connection.Channel.ExitCalibrationContext();

                    IDranemexCalibData calibrationData = _connection.Channel.GetCalibrationData();
                    _resultData = CleanUpCalibration(calibrationData);
                    HideCalculationsProgressDialog();
                    IsCalibrating = false;
                    if (wasTracking)
                    {
                        _connection.Channel.StartTracking();
                    }
                }
            }

            if (exception == null)
            {
                // On success the new calibration is saved to the server calibration file before
                // listeners are told. On a DranemexException nothing is saved, and the outcome is
                // ReadyForInput.
                SaveCalibrationToFile(PathsAndConstants.ServerCalibrationFilePath);
                OnCalibrationFinished(new CalibrationFinishedEventArgs(CalibrationOperationOutcome.Finished, ShowDialogOnError));
                OnCalibrationChanged();
            }
            else
            {
                OnCalibrationFinished(new CalibrationFinishedEventArgs(CalibrationOperationOutcome.ReadyForInput, ShowDialogOnError));
            }
        }

        /// <summary>
        /// Rebuilds the calibration data so that it is grouped by the current stimulus positions,
        /// collecting the data of every eye for the target points near each position.
        /// </summary>
        /// <param name="calibration">The calibration read from the FW.</param>
        /// <returns>The cleaned calibration data</returns>
        private IDranemexCalibData CleanUpCalibration(IDranemexCalibData calibration)
        {
            // Regroups the data under the current stimulus positions. For each position, it merges
            // every sample list whose target lies within 0.001 of that position. Positions with no
            // match get an empty list, and targets near no position are dropped. With no settings,
            // the data is returned unchanged.
            if (_calibrationSettings == null)
            {
                return calibration;
            }

            List<Point2D> calibPoints = GetStimulusPositions().ToList();

            var dataLeftEye = calibPoints
                .ToDictionary(p => p, p => (IList<Point2D>)calibration.DataLeftEye.Where(item => IsNear(item.Key, p)).SelectMany(item => item.Value).ToList());
            var dataRightEye = calibPoints
                .ToDictionary(p => p, p => (IList<Point2D>)calibration.DataRightEye.Where(item => IsNear(item.Key, p)).SelectMany(item => item.Value).ToList());
           
            // Raw data is fetched from the source calibration only when RawData is read, and again
            // on each read.
            return new DranemexCalibData(dataLeftEye, dataRightEye, calibPoints,
                () => calibration.RawData); // dont read the raw until its actually used
        }

        /// <summary>
        /// Strictly less than 0.001 in Euclidean distance, so points exactly 0.001 apart do not
        /// match.
        /// </summary>
        private static bool IsNear(Point2D p1, Point2D p2)
        {
            return p1.DistanceTo(p2) < 0.001;
        }

        /// <summary>
        /// This method will simply do the stepping of the calibration, irrespective of
        /// whether manual stepping is set.
        /// When manual stepping is not set it will be done to fast for any
        /// stimuli animation to happen.
        /// </summary>
        public void StepCalibration()
        {
            // Also bound to the S key, which calls it whether or not a calibration is running.
            // Reading CalibProc creates a procedure if none exists.
            CalibProc.Step();
        }

        /// <summary>
        /// Runs on the UI thread, calling itself there synchronously when needed. It closes the
        /// positioning guide first if one is open, then stops the procedure. The Escape key and
        /// clicks on the calibration window both come here.
        /// </summary>
        public void InterruptCalibration()
        {
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(InterruptCalibration));
                return;
            }

            if (_positioningGuide != null)
            {
                _positioningGuide.Close();
            }

            CalibProc.Stop();
        }

        /// <summary>
        /// Saves the calibration to a file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void SaveCalibrationToFile(string filePath)
        {
            // Only a null or empty path throws to the caller. Every other failure, including no
            // connection or a running calibration, is caught and passed to CalibrationSaved. The
            // file lock is always taken before the channel lock, the same order
            // LoadCalibrationFromFile uses.
            if (String.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }

            Exception error = null;

            try
            {
                lock (_calibFileLock)
                {
                    lock (_eyeTrackerConnectionChannelLock)
                    {
                        _errorReportingService.LogInfoFormat("Save calibration to file '{0}'", filePath);
                        if (!IsConnectedAndAuthorized)
                        {
                            throw new InvalidOperationException("No connection, unable to save calibration to file.");
                        }

                        if (IsCalibrating)
                        {
                            throw new InvalidOperationException("Ongoing calibration, unable to save calibration to file." + Environment.NewLine + new StackTrace());
                        }

                        bool wasTracking = _connection.Channel.IsTracking;

                        try
                        {
                            if (wasTracking)
                            {
                                _connection.Channel.StopTracking();
                            }
                            
                            // Records the settings that belong to this file, so CalibProcCompleted
                            // can restore them after later calibrations.
                            _lastSavedCalibrationSettings = _calibrationSettings;
                            CalibrationFile file = new CalibrationFile(_calibrationSettings.CalibrationArea, _calibrationSettings.Pattern, _calibrationFileVersion, EyeTrackerSerialNumber,
                                _connection.FirmwareVersion);
                            // The device writes its calibration to the temporary path, the wrapper
                            // then saves it together with area, pattern, version, serial and
                            // firmware into filePath, and the temporary file is deleted.
                            _connection.Channel.SaveCalibrationToFile(file.DranemexCalibrationFilePath);
                            file.Save(filePath);
                            File.Delete(file.DranemexCalibrationFilePath);
                        }
                        finally
                        {
                            if (wasTracking)
                            {
                                _connection.Channel.StartTracking();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                error = exception;
            }
            finally
            {
                var handler = CalibrationSaved;
                if (handler != null)
                {
                    // Raised on success and on failure alike, with the error null on success. It
                    // also passes _calibFileLock to handlers.
                    handler(this, new CalibrationFileEventArgs(filePath, _calibFileLock, error));
                }
            }

            _errorReportingService.LogInfo("Save calibration to file done");
        }

        /// <summary>
        /// Loads a calibration from file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void LoadCalibrationFromFile(string filePath)
        {
            // Rejected files leave _resultData null but still raise CalibrationChanged. A
            // corrupted calibration hands over to HandleCorruptedCalibration and returns, so
            // CalibrationChanged is not raised. CalibrationLoaded is raised on every path,
            // carrying any exception.
            if (String.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }

            Exception error = null;

            try
            {
                lock (_calibFileLock)
                {
                    lock (_eyeTrackerConnectionChannelLock)
                    {

                        _errorReportingService.LogInfoFormat("Load calibration from file '{0}'", filePath);

                        if (!IsConnectedAndAuthorized)
                        {
                            throw new InvalidOperationException("No connection, unable to load calibration from file.");
                        }

                        if (IsCalibrating)
                        {
                            throw new InvalidOperationException("Ongoing calibration, unable to load calibration from file." + Environment.NewLine + new StackTrace());
                        }

                        bool wasTracking = _connection.Channel.IsTracking;

                        try
                        {
                            if (wasTracking)
                            {
                                _connection.Channel.StopTracking();
                            }

                            var calibrationFile = new CalibrationFile();
                            calibrationFile.Load(filePath);

                            // A rejected file, from another tracker serial or from newer firmware,
                            // clears the result and is never sent to the device.
                            if (!CanLoadCalibration(calibrationFile))
                            {
                                _resultData = null;
                            }
                            else
                            {
                                try
                                {
                                    _connection.LoadCalibrationFromFile(calibrationFile.DranemexCalibrationFilePath);    
                                }
                                catch(DranemexException dranemexException)
                                {
                                    //We need to special case corrupt calibration.
                                    _errorReportingService.LogError("Corrupted calibration detected...", dranemexException);
                                    // Only the two exact inner-exception messages below count as a
                                    // corrupted calibration. Any other DranemexException is logged
                                    // and loading continues with the settings from the file.
                                    var gazeCoreException = dranemexException.InnerException as EyeTrackerException;
                                    if (gazeCoreException != null)
                                    {
                                        if (gazeCoreException.Message == "Operation timed out. (error code Timeout)." || 
                                            gazeCoreException.Message == "Firmware error: Operation failed. (error code FirmwareOperationFailed).")
                                        {
                                            HandleCorruptedCalibration(filePath);
                                            // Cleared so that the finally block does not restart
                                            // tracking, since the application is about to be asked
                                            // to shut down.
                                            wasTracking = false;
                                            return;
                                        }
                                    }
                                }

                                _calibrationSettings.CalibrationArea = calibrationFile.CalibrationArea;
                                _calibrationSettings.Pattern = calibrationFile.NumberOfPoints;
                                // Taking the version from the file matters because
                                // GetStimulusPositions uses the older point layout for version 1
                                // files.
                                _calibrationFileVersion = calibrationFile.CalibrationFileVersion;

                                CurrentCalibrationFirmwareVersion =
                                    calibrationFile.CalibratedEyeTrackerFirmwareVersion;

                                // The procedure gets the points for the loaded area and pattern,
                                // which are the same points CleanUpCalibration groups by below.
                                CalibProc.SetCalibPoints(GetStimulusPositions());
                                _lastSavedCalibrationSettings = CalibrationSettings;

                                IDranemexCalibData loadedCalibration;
                                // For IS3 and IS4 serials, the result is decoded from the data
                                // stored in the file. For other trackers, it is read back from the
                                // device after loading.
                                if (EyeTrackerInfoHelper.IsIntegratedSystem3(calibrationFile.CalibratedEyeTrackerSerialNumber) ||
                                    EyeTrackerInfoHelper.IsIntegratedSystem4(calibrationFile.CalibratedEyeTrackerSerialNumber))
                                {
                                    var newCalibration = new Calibration(calibrationFile.CalibrationData);
                                    loadedCalibration = GazeProxy.GetCalibrationData(newCalibration);
                                }
                                else
                                {
                                    loadedCalibration = _connection.Channel.GetCalibrationData();
                                }
                                _resultData = CleanUpCalibration(loadedCalibration);
                            }
                        }
                        finally
                        {
                            if (wasTracking)
                            {
                                _connection.Channel.StartTracking();
                            }
                        }
                    }
                }
                // Raised after both locks are released, and only when the method did not return
                // early on a corrupted calibration.
                OnCalibrationChanged();
            }
            catch (Exception exception)
            {
                error = exception;
            }
            finally
            {
                var handler = CalibrationLoaded;
                if (handler != null)
                {
                    handler(this, new CalibrationFileEventArgs(filePath, _calibFileLock, error));
                }
            }

            _errorReportingService.LogInfo("Load calibration from file done");
        }

        /// <summary>
        /// An empty serial or firmware version in the file skips that check. For example, file
        /// serial "A" against tracker "B" is rejected, and a file from firmware 2.9.0 on a tracker
        /// running 2.8.0 is rejected. The same or lower firmware is accepted.
        /// </summary>
        private bool CanLoadCalibration(CalibrationFile calibrationFile)
        {
            // If the eye tracker serial number is null the calibration is always OK.
            if (!String.IsNullOrEmpty(calibrationFile.CalibratedEyeTrackerSerialNumber))
            {
                // If the profile calibration serial number does not match the last initialized eye tracker, 
                // the calibration in the profile cannot be used
                if (calibrationFile.CalibratedEyeTrackerSerialNumber !=
                    EyeTrackerSerialNumber)
                {
                    _errorReportingService.LogWarnFormat("Cannot load calibration from eye tracker '{0}' onto '{1}'", calibrationFile.CalibratedEyeTrackerSerialNumber, EyeTrackerSerialNumber);
                    return false;
                }
            }

            if (!String.IsNullOrEmpty(calibrationFile.CalibratedEyeTrackerFirmwareVersion))
            {
                // If the profile calibration firmware version is higher than the last initialized eye tracker, 
                // the calibration in the profile cannot be used
                if (EyeTrackerInfoHelper.ParseFirmwareVersionNumber(calibrationFile.CalibratedEyeTrackerFirmwareVersion) >
                    EyeTrackerInfoHelper.ParseFirmwareVersionNumber(_connection.FirmwareVersion))
                {
                    _errorReportingService.LogWarnFormat("Cannot load calibration from firmware '{0}' onto '{1}'", calibrationFile.CalibratedEyeTrackerFirmwareVersion, _connection.FirmwareVersion);
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Gets the latest calibration result data.
        /// </summary>
        /// <returns>The calibration data, or null if no calibration has been performed.</returns>
        public IDranemexCalibData GetLatestCalibResult()
        {
            // Null until a calibration, point removal or successful load has produced a result,
            // and null again after a rejected load.
            return _resultData;
        }

        /// <summary>
        /// Gets a value indicating whether to show error dialog on calibration error.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if show error dialog on error, otherwise, <c>false</c>.
        /// </value>
        public bool ShowDialogOnError { get; set; }

        /// <summary>
        /// Gets a value indicating whether to show result dialog on calibration complete.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if show result dialog on completion, otherwise, <c>false</c>.
        /// </value>
        public bool ShowResultDialogOnCompletion { get; set; }

        /// <summary>
        /// Handles when a calibration is completed.
        /// </summary>
        /// <param name="withInteractiveControls">Should the dialog allow recalibration and eye tracker switching if there are more  than one eye tracker.</param>
        public Point[] ShowResultDialog(bool withInteractiveControls)
        {
            // The handler must set PointsForRecalibration before it returns. The value is null
            // when there is no handler or the handler leaves it unset. CalibProcCompleted treats
            // null as accept, an empty array as a full recalibration and other arrays as a
            // recalibration of those points.
            CalibrationResult calibResultData = CalibrationDataConverter.CreateCalibResultData(_resultData, CalibPlane, EyeTrackerInfo, _errorReportingService);
           
            var args = new CalibResultDialogEventArgs(withInteractiveControls, calibResultData);
            EventHandler<CalibResultDialogEventArgs> handler = ShowCalibResultDialog;
            if (handler != null)
            {
                handler(this, args);
            }
            
            return args.PointsForRecalibration;
        }

        /// <summary>
        /// Raised on every IsCalibrating assignment, including assignments that do not change the
        /// value.
        /// </summary>
        public void OnCalibrationStateChanged(bool value)
        {
            var handler = CalibrationStateChanged;

            if (handler != null)
            {
                CalibrationStateChangedEventArgs args = new CalibrationStateChangedEventArgs(value);
                handler(this, args);
            }
        }

        /// <summary>
        /// Asks the user, then, whatever the answer, backs the file up to the corrupted folder,
        /// picks the most recent backup that differs from it, and deletes both the file and the
        /// server calibration file. The backup is copied back only on Yes and only when one exists.
        /// Shutdown is requested in every case.
        /// </summary>
        private void HandleCorruptedCalibration(string filePath)
        {
            try
            {
                MessageBoxResult result = MessageBox.Show(
                    "The calibration file was found corrupted and it is not" + Environment.NewLine +
                    "possible to load it to the Eye Tracker!" + Environment.NewLine + Environment.NewLine +
                    "Tobii Peltemex Gaze Interaction will exit, please start" + Environment.NewLine +
                    "it again after it has closed." + Environment.NewLine + Environment.NewLine +
                    "An attempt can be made restore a calibration backup," + Environment.NewLine +
                    "but a new calibration might be required to get gaze" + Environment.NewLine +
                    "interaction working again." + Environment.NewLine + Environment.NewLine +
                    "Do you want to try to restore a previous calibration?",
                    "Calibration corrupted",
                    MessageBoxButton.YesNo);

                _calibrationBackup.BackupFile(filePath, BackupFolder.Corrupted);
                // The backup is chosen before the file is deleted, because
                // GetMostRecentButNotIdenticalBackup is given the file's path.
                string backupToCopy = _calibrationBackup.GetMostRecentButNotIdenticalBackup(filePath);
                System.IO.File.Delete(filePath);
                System.IO.File.Delete(PathsAndConstants.ServerCalibrationFilePath);

                if (result == MessageBoxResult.Yes)
                {
                    _errorReportingService.LogInfoFormat("Trying to restore calibration file '{0}'", backupToCopy);
                    if (!String.IsNullOrEmpty(backupToCopy))
                    {
                        System.IO.File.Copy(backupToCopy, filePath);    
                    }
                }
            }
            catch (Exception exception)
            {
                _errorReportingService.LogError("An error occurred when trying to restore backup calibration", exception);
            }
            finally
            {
                EventHandler<EventArgs> handler = ImmediateShutdownRequest;
                if (handler != null)
                {
                    handler(this, System.EventArgs.Empty);
                }
            }
        }

        #region Calibration Procedure
        /// <summary>
        /// Handler for the CalibPointEnd event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Contains calibration result data.</param>
        private void CalibProcProcessPointCompleted(object sender, DranemexCalibPointEventArgs e)
        {
            // With sound feedback on, beeps after each point. A failed beep is only logged.
            if (_calibrationSettings.SoundFeedback == CalibrationSoundFeedback.On && !User32.MessageBeep(User32.BeepType.SimpleBeep))
            {
                _errorReportingService.LogWarn("Could not send calibration beep, error code: " +
                    Marshal.GetLastWin32Error());
            }

            // With manual stepping and no animation, the centre turns lime green to show that the
            // point is done. CalibProcMoveToPoint sets it back to black at the next point.
            if (_calibrationSettings.UseManualStepping && !_calibrationSettings.AnimateStimuli)
            {
                SetStimuliCenterColor(Colors.LimeGreen);
            }
        }

        /// <summary>
        /// Handler for the CalibPointStart event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Contains calibration result data.</param>
        private void CalibProcMoveToPoint(object sender, DranemexCalibPointEventArgs e)
        {
            if (_calibrationSettings.UseManualStepping && !_calibrationSettings.AnimateStimuli)
            {
                SetStimuliCenterColor(Colors.Black);
            }

            var handler = CalibrationMoveToNextPoint;

            if (handler != null)
            {
                // The point is forwarded with a timestamp of 0.
                handler(this, new CalibrationNextPointEventArgs(new TimestampedPoint(e.Point.X, e.Point.Y, 0)));
            }
        }

        /// <summary>
        /// Runs on the UI thread, calling itself there synchronously when needed. It does nothing
        /// when no calibration window exists.
        /// </summary>
        private void SetStimuliCenterColor(Color color)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new Action(() => SetStimuliCenterColor(color)));
                return;
            }

            if (_calibProcWindow != null)
            {
                _calibProcWindow.StimuliCenterBrush = new SolidColorBrush(color);
            }
        }

        /// <summary>
        /// Handler for the CalibrationStarting event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">No data sent.</param>
        private void CalibProcStarting(object sender, EventArgs e)
        {
            // Also called directly by RemovePoints, so CalibrationStarted fires for point removal
            // as well.
            EventHandler<EventArgs> handler = CalibrationStarted;

            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handler for the CalibrationStarted event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">No data sent.</param>
        private void CalibProcStarted(object sender, EventArgs e)
        {
            // The positioning guide is shown modally through a synchronous Invoke, so the
            // procedure's thread waits until the guide closes. If the guide returns false, the
            // calibration is interrupted.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (_calibrationSettings.UseUserPositioningGuide)
                {
                    TimeSpan timeout = TimeSpan.FromSeconds(_calibrationSettings.UserPositioningGuideTimeout);

                    var positioningGuideViewModel = new UserPositioningGuideViewModel(
                        _eyeTrackerInfo,
                        _connection.Channel,
                        _eyeTrackerSettings.RecommendedTrackBoxWidth,
                        _eyeTrackerSettings.RecommendedTrackBoxHeight,
                        _eyeTrackerSettings.RecommendedTrackBoxDepth,
                        timeout);

                    _positioningGuide = new UserPositioningGuideDialog(positioningGuideViewModel, _platformInfo)
                    {
                        Owner = _calibProcWindow,
                        Background = new SolidColorBrush(_calibrationSettings.BackgroundColor)
                    };
                    bool? result = _positioningGuide.ShowDialog();
                    _positioningGuide = null;

                    if (result != null && !(bool)result)
                    {
                        InterruptCalibration();
                    }
                }
            }));

            // Holds the procedure's thread for 0.8 s before Started returns.
            Thread.Sleep(TimeSpan.FromSeconds(0.8));
        }

        /// <summary>
        /// Handler for the CalibrationCompleting event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">No data sent.</param>
        private void CalibProcCompleting(object sender, DranemexCalibProcCompletedEventArgs e)
        {
            // The progress dialog appears only when completion has no error, but
            // CalibrationCalculationStarted is raised in every case.
            if (e.Error == DranemexErrorDescriptor.None)
            {
                ShowCalculationsProgressDialog();
            }

            EventHandler<EventArgs> handler = CalibrationCalculationStarted;

            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Handler for the CalibrationCompleted event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Status information about the current calibration.</param>
        private void CalibProcCompleted(object sender, DranemexCalibProcCompletedEventArgs e)
        {
            // Clears IsCalibrating first, which releases StartCalibration. A successful result is
            // then regrouped, optionally shown for review, and saved unless points come back for
            // recalibration. Failures on IS4 may reload the profile's calibration. Finally the
            // window closes and the method either starts a recalibration or restores settings and
            // reports the outcome.
            _errorReportingService.LogInfoFormat("Calibration completed: Error={0}, IsSuccessful={1}, IsStopped={2}", e.Error, e.IsSuccessful, e.IsStopped);
            HideCalculationsProgressDialog();
            IsCalibrating = false;

            Point[] pointsToCalibrateAgain = null;

            if (e.IsSuccessful)
            {
                _resultData = CleanUpCalibration(CalibProc.GetResult());
                _errorReportingService.LogDebug("Calibration completed: Unfiltered calibration result:(possibly rotated) \n" + CalibrationToString(_resultData));

                if (ShowResultDialogOnCompletion)
                {
                    pointsToCalibrateAgain = ShowResultDialog(true);
                }

                // Records the firmware that produced this calibration. Later checks on whether the
                // calibration may be modified use it.
                CurrentCalibrationFirmwareVersion = EyeTrackerInfo.FirmwareVersion;

                // Only an accepted result, where the dialog is skipped or returns null, is saved
                // and announced. A result sent back for recalibration is neither saved nor
                // announced yet.
                if (pointsToCalibrateAgain == null)
                {
                    SaveCalibrationToFile(PathsAndConstants.ServerCalibrationFilePath);
                    OnCalibrationChanged();
                }
            }
            // Handling of failed calibrations on IS4.
            else
            {
                // A failure is handled here only for an IS4 with firmware of at least 2.9.0 whose
                // profile calibration file exists; that file is then reloaded over the failed
                // result. Other failures reload nothing.
                bool connectedTrackerIs4 = EyeTrackerInfoHelper.IsIntegratedSystem4(EyeTrackerInfo.SerialNumber);
                bool firmwareVersionHigherThan290 = EyeTrackerInfoHelper.ParseFirmwareVersionNumber(EyeTrackerInfo.FirmwareVersion) >= new Version(2,9,0);
                string certainCalibration = Path.Combine(PathsAndConstants.ServerCalibrationFolder,
                                                               _userProfileManager.GetCurrentUserProfile().GetSettings().CalibrationFileName);

                //In some situations the calibration might not be completed, e.g. the user exits before a calibration result 
                //is chosen. In those cases, reload the previous good one, overwriting the failed one.

                if (connectedTrackerIs4 && firmwareVersionHigherThan290 && File.Exists(certainCalibration))
                {
                    LoadCalibrationFromFile(certainCalibration);
                }
            }

            CloseCalibProcWindow();

            // The dialog's answer decides what happens next. For example [(0.1,0.1)] recalibrates
            // that point, [] runs a full calibration with the current settings, and null ends the
            // calibration.
            if (pointsToCalibrateAgain != null)
            {
                if (pointsToCalibrateAgain.Length > 0)
                {
                    Recalibrate(pointsToCalibrateAgain);
                }
                else
                {
                    Calibrate(_calibrationSettings);
                }
            }
            else
            {
                if (_lastSavedCalibrationSettings != null)
                {
                    // Restores the settings of the last saved or loaded calibration. It passes
                    // true so an area that is already converted is not mirrored again.
                    SetCalibrationSettings(_lastSavedCalibrationSettings, true);
                }

                // The outcome is chosen in this order: Stopped, then Finished for success, then
                // Aborted when the error is AbortCalibration, and Failure for everything else.
                if (e.IsStopped)
                {
                    OnCalibrationFinished(new CalibrationFinishedEventArgs(CalibrationOperationOutcome.Stopped, ShowDialogOnError));
                }
                else if (e.IsSuccessful)
                {
                    OnCalibrationFinished(new CalibrationFinishedEventArgs(CalibrationOperationOutcome.Finished, ShowDialogOnError));
                }
                else if (e.Error == DranemexErrorDescriptor.AbortCalibration)
                {
                    OnCalibrationFinished(new CalibrationFinishedEventArgs(CalibrationOperationOutcome.Aborted, ShowDialogOnError));
                }
                else
                {
                    OnCalibrationFinished(new CalibrationFinishedEventArgs(CalibrationOperationOutcome.Failure, ShowDialogOnError));
                }
            }
        }

        /// <summary>
        /// Formats a point with three decimals for each coordinate, using the current culture's
        /// decimal separator, for example (0.100;0.900).
        /// </summary>
        private string Format(Point2D pnt)
        {
            return String.Format("({0:F3};{1:F3})", pnt.X, pnt.Y);
        }

        /// <summary>
        /// Writes only when a fixed local folder already exists, naming the file after the local
        /// time with ':' replaced by '_'. Access, argument, I/O and security exceptions are
        /// swallowed.
        /// </summary>
        private void DumpCalibration(IDranemexCalibData calibrationData)
        {
            try
            {
                if (Directory.Exists(@"c:\tobii\calibration"))
                {
                    StreamWriter file = new StreamWriter(@"c:\tobii\calibration\calibration_" + DateTime.Now.ToLongTimeString().Replace(':', '_') + ".html");
                    file.WriteLine(CalibrationToString(calibrationData));
                    file.Close();
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (IOException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }
        }

        /// <summary>
        /// Lists the target points, then for each eye every target on one line followed by all of
        /// its samples run together on the next.
        /// </summary>
        private string CalibrationToString(IDranemexCalibData data)
        {
            var sb = new StringBuilder();
            sb.AppendLine(data.TargetPoints.Aggregate("TargetPoints:\n", (s, d) => s + Format(d) + "\n"));
            sb.AppendLine(data.DataLeftEye.Aggregate("DataLeftEye:\n",
                (s, d) => s + Format(d.Key) + "\n" +
                    d.Value.Aggregate("", (s2, d2) => s2 + Format(d2))));
            sb.AppendLine(data.DataRightEye.Aggregate("DataRightEye:\n",
                (s, d) => s + Format(d.Key) + "\n" +
                    d.Value.Aggregate("", (s2, d2) => s2 + Format(d2))));
            return sb.ToString();
        }

        /// <summary>
        /// Title and message come from application resources, and the cast throws if a resource is
        /// missing or is not a string. A dialog that is already showing is hidden first, so at most
        /// one is tracked.
        /// </summary>
        private void ShowCalculationsProgressDialog()
        {
            string title = (string)Application.Current.FindResource("Notification_ProcessingCalibration");
            string message = (string)Application.Current.FindResource("Notification_WaitingForCalculations");

            if (_progressDialog != null)
            {
                HideCalculationsProgressDialog();
            }

            _progressDialog = ProgressDialog.ShowProgress(title, message);
        }

        /// <summary>
        /// Safe to call when no dialog is showing, which several paths rely on.
        /// </summary>
        private void HideCalculationsProgressDialog()
        {
            if (_progressDialog != null)
            {
                _progressDialog.HideProgress();
                _progressDialog = null;
            }
        }

        /// <summary>
        /// Fires the <see cref="CalibrationFinished"/> event.
        /// </summary>
        /// <param name="e">The event args.</param>
        private void OnCalibrationFinished(CalibrationFinishedEventArgs e)
        {
            var handler = CalibrationFinished;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The result is built only when there is a subscriber. Building it reads CalibPlane, which
        /// throws when the connection is not authorised.
        /// </summary>
        private void OnCalibrationChanged()
        {
            var handler = CalibrationChanged;
            if (handler != null)
            {
                CalibrationResult calibResultData = CalibrationDataConverter.CreateCalibResultData(_resultData, CalibPlane, EyeTrackerInfo, _errorReportingService);
                handler(this, new CalibrationChangedEventArgs(calibResultData));
            }
        }
        
        /// <summary>
        /// Handler for the Error event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Exception.</param>
        private void CalibProcError(object sender, DranemexErrorEventArgs e)
        {
            // Closes the window and progress dialog, then clears IsCalibrating to release
            // StartCalibration. CalibrationFinished is not raised on this path.
            _errorReportingService.LogError("Internal error in CalibManager.", e.Exception);
            CloseCalibProcWindow();
            HideCalculationsProgressDialog();
            IsCalibrating = false;
        }
        #endregion
        #region Calibration UI handling
        /// <summary>
        /// Subscribed when each calibration window is created, so a click anywhere on it interrupts
        /// the calibration.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InterruptCalibration();
        }
        #endregion Calibration UI handling

        #region Input Event Handlers
        private void OnStep(object sender, EventArgs e)
        {
            StepCalibration();
        }

        private void OnInterrupt(object sender, EventArgs e)
        {
            InterruptCalibration();
        }

        /// <summary>
        /// Works only while a calibration window is open with an image stimulus and both image
        /// paths set. Each press alternates: the first press of a calibration shows the secondary
        /// image, the second shows the primary again.
        /// </summary>
        private void OnToggleStimuli(object sender, EventArgs e)
        {
            if (_calibProcWindow == null ||
                _calibrationSettings.StimulusType != CalibrationStimulusType.Image ||
                String.IsNullOrEmpty(_calibrationSettings.PrimaryImageStimulusPath) ||
                String.IsNullOrEmpty(_calibrationSettings.SecondaryImageStimulusPath))
            {
                return;
            }

            _calibProcWindow.StimuliSource = _isSecondStimuliSelected
                                                 ? new Uri(_calibrationSettings.PrimaryImageStimulusPath)
                                                 : new Uri(_calibrationSettings.SecondaryImageStimulusPath);

            _isSecondStimuliSelected = !_isSecondStimuliSelected;
        }
        #endregion

        /// <summary>
        /// Copies the pattern's points, may reorder them for a 180° screen, and maps them into the
        /// calibration area. Version 1 files with RegularFivePoint use an older five-point layout,
        /// and OnePoint is replaced by TwoPoint for trackers other than IS3 and IS4.
        /// </summary>
        private Point2D[] GetStimulusPositions()
        {
            List<Point2D> calibPoints;
            // The variable holds the current calibration settings, so every path here needs
            // _calibrationSettings to be non-null.
            var driver = _calibrationSettings;
            if (_calibrationFileVersion == 1 && driver.Pattern == CalibrationPattern.RegularFivePoint)
            {
                calibPoints = new List<Point2D>
                {
                    new Point2D(0.2333, 0.1),
                    new Point2D(0.9, 0.2333),
                    new Point2D(0.1, 0.7667),
                    new Point2D(0.7667, 0.9),
                    new Point2D(0.5, 0.5)
                };
            }
            else if (driver.Pattern == CalibrationPattern.OnePoint && !EyeTrackerInfoHelper.IsIntegratedSystem3(EyeTrackerSerialNumber) && !EyeTrackerInfoHelper.IsIntegratedSystem4(EyeTrackerSerialNumber))
            {
                //Only IS3 and IS4 trackers use the single point.
                calibPoints = CalibStimuliPoints[CalibrationPattern.TwoPoint].ToList();
            }
            else
            {
                // ToList copies the static list, so the Reverse calls below never change the
                // shared table.
                calibPoints = CalibStimuliPoints[driver.Pattern].ToList();
            }

            if (_platformInfo.SupportsRotation)
            {
                try
                {
                    if (ScreenUtilities.ScreenRotation == 180)
                    {
                        //With five points the last one is in the center and stays in place.
                        if (calibPoints.Count != 5)
                        {
                            // On a 180° screen, the order is reversed. Nine points 1..9 become
                            // 9..1.
                            calibPoints.Reverse();
                        }
                        else
                        {
                            // With five points, only the first four are reversed, so TL, TR, BL,
                            // BR, C becomes BR, BL, TR, TL, C and the centre stays last.
                            calibPoints.Reverse(0, 4);
                        }
                    }
                }
                catch (PlatformServicesException)
                {
                    // If the rotation cannot be read, the points keep their unrotated order.
                    _errorReportingService.LogError("Unable to retreive screen rotation.");
                }
            }

            DranemexCalibArea calibArea = new DranemexCalibArea(new Tobii.EyeTracking.Utilities.Rect(
                        driver.CalibrationArea.X,
                        driver.CalibrationArea.Y,
                        driver.CalibrationArea.Width,
                        driver.CalibrationArea.Height));

            // The fractional points are mapped through a DranemexCalibArea built from the
            // settings' area rectangle.
            return calibArea.GetAdjustedPoints(calibPoints).ToArray();
        }

        #region Calibration Presentation

        /// <summary>
        /// Covers the whole primary screen and takes colours, speed, size and a 0° or 180° rotation
        /// from the settings. A malformed stimulus URI is turned into InvalidOperationException,
        /// which ShowCalibrationWindow handles. The window is stored here but shown by
        /// ShowCalibrationWindow.
        /// </summary>
        private void CreateCalibProcWindow()
        {
            var rotation = 0;

            if (_platformInfo.SupportsRotation)
            {
                try
                {
                    if (ScreenUtilities.ScreenRotation == 180)
                    {
                        rotation = 180;
                    }
                }
                catch (PlatformServicesException)
                {
                    _errorReportingService.LogError("Unable to retreive screen rotation.");
                }
            }

            var calibProcWindow = new DranemexCalibProcWindow(CalibProc, new Point(0, 0), new Size(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight))
            {
                AnimateStimuliMove = true,
                AnimateStimuliSize = _calibrationSettings.AnimateStimuli,
                BackgroundBrush = new SolidColorBrush(_calibrationSettings.BackgroundColor),
                StimuliBrush = new SolidColorBrush(_calibrationSettings.StimulusColor),
                StimuliCenterBrush = Brushes.Black,
                StimuliMoveDuration = CalibStimuliSpeeds[_calibrationSettings.StimulusSpeed],
                OriginalStimuliSize = CalibStimuliSizes[_calibrationSettings.StimulusSize],
                ScreenRotation = rotation
            };

            try
            {
                switch (_calibrationSettings.StimulusType)
                {
                    case CalibrationStimulusType.Image:
                        calibProcWindow.StimuliType = DranemexCalibStimuliType.Image;
                        calibProcWindow.StimuliSource = new Uri(_calibrationSettings.PrimaryImageStimulusPath);
                        break;
                    case CalibrationStimulusType.Video:
                        calibProcWindow.StimuliType = DranemexCalibStimuliType.Video;
                        calibProcWindow.StimuliSource = new Uri(_calibrationSettings.PrimaryVideoStimulusPath);
                        break;
                    case CalibrationStimulusType.Basic:
                    default:
                        calibProcWindow.StimuliType = DranemexCalibStimuliType.Legacy;
                        calibProcWindow.StimuliSource = null;
                        break;
                }
            }
            catch (UriFormatException ex)
            {
                throw new InvalidOperationException("Invalid stimulus.", ex);
            }

            calibProcWindow.MouseLeftButtonDown += OnMouseLeftButtonDown;
            _calibProcWindow = calibProcWindow;
        }

        /// <summary>
        /// Runs on the UI thread, calling itself there synchronously when needed. It removes the
        /// click handler before closing and clears the field, so calling it again does nothing.
        /// </summary>
        private void CloseCalibProcWindow()
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new Action(CloseCalibProcWindow));
            }
            else
            {
                if (_calibProcWindow != null)
                {
                    _calibProcWindow.MouseLeftButtonDown -= OnMouseLeftButtonDown;
                    _calibProcWindow.Close();
                    _calibProcWindow = null;
                }
            }
        }
        #endregion
        #region ISystemSuspendStateAware

        /// <summary>
        /// Skips connections that are already closed or disposed. Close failures of the two
        /// expected types are swallowed so suspension can continue.
        /// </summary>
        void ISystemSuspendStateAware.SystemSuspend()
        {
            EyeTrackerConnectionState currectConnectionState = _connection.State;
            _errorReportingService.LogInfoFormat("System is being suspended, closing connection to eye tracker, current state: '{0}'.", currectConnectionState);
            if (currectConnectionState == EyeTrackerConnectionState.Disposed ||
                currectConnectionState == EyeTrackerConnectionState.Closed)
            {
                return;
            }

            try
            {
                _connection.Close(false);
            }
            catch (DranemexException)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Does nothing when the connection is open, opening or disposed. Otherwise it reopens only
        /// when a tracker counts as present, without a USB device selection and keeping the address
        /// and port already on the connection.
        /// </summary>
        void ISystemSuspendStateAware.SystemResume(ResumeInfo info)
        {
            EyeTrackerConnectionState currectConnectionState = _connection.State;
            bool isTrackerPresent = IsTrackerPresent;
            _errorReportingService.LogInfoFormat("System is being resumed, reopen connection to eye tracker, current state: '{0}', tracker present: '{1}'.", currectConnectionState, isTrackerPresent);
            if (currectConnectionState == EyeTrackerConnectionState.Open ||
                currectConnectionState == EyeTrackerConnectionState.OpenAndAuthorized ||
                currectConnectionState == EyeTrackerConnectionState.OpeningAsync ||
                currectConnectionState == EyeTrackerConnectionState.Disposed)
            {
                return;
            }

            if (isTrackerPresent)
            {
                _connection.OpenAsync(null);
            }
        }
        #endregion

        /// <summary>
        /// Reacts only to the eight known tracker devices and only when tracker detection is on. An
        /// attach sets an empty address and port 4455 whichever device it is, then passes the
        /// change to the connection, which must implement IUsbDeviceAware. Errors are logged.
        /// </summary>
        private void OnUsbDeviceStateChanged(object sender, UsbDeviceStatusChangedEventArgs e)
        {
            if (e.Device != PlatformKnownUsbDevices.TobiiIsPlatform && 
                e.Device != PlatformKnownUsbDevices.TobiiIsPlatformRev2 && 
                e.Device != PlatformKnownUsbDevices.TobiiIsPlatformUsb && 
                e.Device != PlatformKnownUsbDevices.TobiiEyeXController && 
                e.Device != PlatformKnownUsbDevices.TobiiPcEyeExplore &&
                e.Device != PlatformKnownUsbDevices.TobiiIs4 &&
                e.Device != PlatformKnownUsbDevices.TobiiIs4ISeries &&
                e.Device != PlatformKnownUsbDevices.TobiiIs4PcEyeMini)
            {
                return;
            }
            
            _errorReportingService.LogInfoFormat("Usb device '{0}' event received for '{1}'", e.Status, e.Device.DeviceName);

            if (!_eyeTrackerSettings.UseTrackerDetection)
            {
                _errorReportingService.LogWarn("Tracker detection is disabled, ignoring usb notification");
                return;
            }

            try
            {
                if (e.Status == UsbDeviceStatus.Attached)
                {
                    _connection.Address = String.Empty;
                    _connection.Port = 4455;
                }

                ((IUsbDeviceAware)_connection).DeviceStatusChanged(e.Device, e.Status);
            }
            catch (Exception exc)
            {
                _errorReportingService.LogError("Error in Usb device notification handler", exc);
            }
        }

        /// <summary>
        /// Raised from the state handler for OpenAndAuthorized and Closed only.
        /// </summary>
        private void OnConnectionStateChanged()
        {
            var handler = ConnectionStateChanged;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        private void OnConnectionRefused()
        {
            var handler = ConnectionRefused;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Relays the channel's tracking events. They stop arriving while the channel is being
        /// swapped and resume once the new channel is hooked.
        /// </summary>
        private void OnTrackingStarted(object sender, EventArgs e)
        {
            var handler = TrackingStarted;

            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        private void OnTrackingStopped(object sender, EventArgs e)
        {
            var handler = TrackingStopped;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Holds the data regrouped by CleanUpCalibration. Nothing can replace the collections
        /// after construction.
        /// </summary>
        private class DranemexCalibData : IDranemexCalibData
        {
            private readonly Func<byte[]> _rawDataProvider;

            public DranemexCalibData(IDictionary<Point2D, IList<Point2D>> dataLeftEye,
                IDictionary<Point2D, IList<Point2D>> dataRightEye,
                List<Point2D> targetPoints,
                Func<byte[]> rawDataProvider)
            {
                DataLeftEye = dataLeftEye;
                DataRightEye = dataRightEye;
                TargetPoints = targetPoints;
                _rawDataProvider = rawDataProvider;
            }

            public IDictionary<Point2D, IList<Point2D>> DataLeftEye { get; private set; }

            public IDictionary<Point2D, IList<Point2D>> DataRightEye { get; private set; }

            public byte[] RawData
            {
                // Calls the provider on every read, so the raw bytes are fetched again from the
                // source calibration each time.
                get { return _rawDataProvider(); }
            }

            public IList<Point2D> TargetPoints { get; private set; }
        }
    }
}
