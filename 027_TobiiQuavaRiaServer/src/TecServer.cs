/*
 * Builds and connects the gaze-interaction server: the eye tracker connection, USB and input
 * devices, interaction and activation engines, licensing, a hosted service, the in-process UI
 * client, windows and background timers. The constructor builds these in a fixed order, because
 * later parts take earlier ones as arguments. After that, the class mostly reacts to events.
 * Tracker, calibration and firmware events are passed on to clients through FireSubscriptionEvent.
 * Calibration files are copied between the shared server file and per-profile files in the
 * calibration folder. Handlers that touch WPF windows first move to the main dispatcher.
 * ForceShutdown closes the service host on a pool thread and then shuts the application down on
 * the dispatcher thread. Dispose unhooks and disposes the parts.
 */
namespace Tobii.QuavaRia.Server
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Management;
	using System.ServiceModel;
	using System.Threading;
	using System.Windows;
	using Client.Interaction.Wpf;
	using Client.Services;
	using Common;
	using Common.Data;
	using Common.ServiceContracts;
	using Common.Settings;
	using EyeTracking;
	using Interaction;
	using Licensing;
	using PlatformServices.Input;
	using PlatformServices.Power;
	using PlatformServices.Usb;
	using PlatformServices.Win32;
	using Presentation;
	using PresentationLogic;
	using Server.EyeTracking;
	using Server.Input;
	using Server.Interaction.Activation;
	using Server.Interaction.Engines;
	using Server.Interaction.Engines.EyeTracking.Filters;
	using Server.Keyboard;
	using Server.Licensing;
	using Server.Platform;
	using Tobii.EyeTracking.Presentation.Wpf;
	using ZalreRia.SharedComponents.Licensing;
	using ZalreRia.SharedComponents.Localization;
	using ZalreRia.SharedComponents.Utilities;
	using WindowsControl;
	using WindowsControl.GazeSelection;

	using SystemControlWindow = Presentation.SystemControlWindow;

	/// <summary>
	/// The main class used to handle all aspects of the interaction.<br/>
	/// This is a singleton class.
	/// </summary>
	public sealed class TecServer : IDisposable
	{
		/// <summary>
		/// The name of the internal client.
		/// </summary>
		internal const string InternalClientName = "Inproc client";
		/// <summary>
		/// Quench key for the compatibility message box.
		/// WindowsEyeControlCompatibilityMessageBoxOnClosed adds it to QuenchedMessageTypes when
		/// the user asks not to see the box again, and CheckWindowsEyeControlState stops showing
		/// the box once the key is present.
		/// </summary>
		private const string WindowsEyeControlCompatibilityQuenchKey = "WindowsEyeControlCompatibility";

		private readonly ITecServerContext _tecServerContext;
		private readonly IProvideSettings _settingsProvider;
		private readonly IManageUserProfileCollection _userProfileManager;
		private readonly IErrorReportingService _errorReportingService;
		private readonly INativeMessageProvider _messageProvider;
		private readonly IEyeTrackerManager _eyeTrackerManager;
		private readonly ServerInteractionManager _interactionManager;
		private readonly IKeyboardManager _keyboardManager;
		private readonly Common.Platform.PlatformInfo _platform;
		private readonly SystemSuspendStateEventNotifier _powerManagement;
		private readonly IUsbDeviceMonitor _usbDeviceMonitor;
		private readonly WindowsControlServer _windowsControlServer;
		private readonly GazeSelectionServer _gazeSelectionServer;
		private readonly ServerFacade _serverFacade;
		private readonly IInputAggregator _inputAggregator;
		/// <summary>
		/// Message numbers returned by RegisterWindowMessage for the quit and activate identifiers.
		/// OnMessage compares each incoming native message against them.
		/// </summary>
		private readonly int _pmQuit;
		private readonly int _pmActivate;
		private readonly PositionGuideStateMachine _positionGuide;
		private readonly EyeTrackerMonitor _eyeTrackerMonitor;
		/// <summary>
		/// One-shot timer that is idle until a successful firmware upgrade arms it. If no
		/// reconnection has ended the wait first, it clears the rebooting flag when it fires.
		/// </summary>
		private readonly Timer _firmwareUpgradeTimeoutTimer;
		private readonly UsbDeviceDriverCheck _usbDeviceDriverCheck;
		private readonly LocalizedResourceManager _resourceManager;
		private readonly GazeInteractionLicensingStrategy _licensingStrategy;
		private readonly ILicensingManager _licensingManager;
		private readonly ICalibrationBackup _calibrationBackup;

		/// <summary>
		/// The track status window while it is open, or null. It is created by
		/// OnShowTrackStatusWindow and cleared both when it is hidden and when the user closes it.
		/// </summary>
		private TrackStatusWindow _trackStatusWindow;
		private ServiceHost _serviceHost;
		/// <summary>
		/// Set by the first client registration, so OpenConnection is called only once for the life
		/// of the server.
		/// </summary>
		private bool _isTrackingStarted;
		/// <summary>
		/// True from a successful firmware upgrade until the tracker reconnects or the timeout
		/// expires. While it is true, OnTrackerConnectFailed ignores connection failures.
		/// </summary>
		private bool _isEyeTrackerRebootingAfterFirmwareUpgrade;
		/// <summary>
		/// Two minutes expressed in milliseconds (120000), used as the due time of the firmware
		/// upgrade timer.
		/// </summary>
		private static readonly long FirmwareUpgradeTimeout = (long)TimeSpan.FromMinutes(2).TotalMilliseconds;
		private SystemControlWindow _systemControlWindow;
		/// <summary>
		/// The most recent connection-failure message box. It is kept so that
		/// HideConnectionFailureDialog can close it once the tracker connects again.
		/// </summary>
		private TecMessageBox _connectionFailureMessageBox;
		private Timer _checkIsDriverStatusTimer;
		/// <summary>
		/// Guard flag for CheckIsDriverStatus. The periodic timer can fire again while an earlier
		/// call is still waiting, for example on a message box.
		/// </summary>
		private bool _isCheckingIsDriverStatus;
		/// <summary>
		/// Stays null when the eye-tracking engine is disabled in server settings, and is then
		/// neither fed gaze data nor unhooked.
		/// </summary>
		private FilterGToGPresenceDetector _presenceDetector;
		private readonly WindowsEyeControl _windowsEyeControl;
		private readonly AsyncQueueProcessor<Action> _queueProcessor;
		private TecMessageBox _windowsEyeControlCompatibilityMessageBox;

		/// <summary>
		/// Initializes a new instance of the <see cref="TecServer"/> class.
		/// </summary>
		/// <param name="settingsProvider">
		/// The settings provider that the server should use.
		/// </param>
		/// <param name="userProfileManager">
		/// The UserProfileManager managing the user profiles to bind to.
		/// </param>
		/// <param name="errorReportingService">
		/// The error reporting that the server should use.
		/// </param>
		/// <param name="messageProvider">
		/// The native message dispatcher to use.
		/// </param>
		/// <param name="platformInfo">
		/// The platform information provider to use.
		/// </param>
		public TecServer(IProvideSettings settingsProvider, IManageUserProfileCollection userProfileManager, IErrorReportingService errorReportingService, INativeMessageProvider messageProvider, Common.Platform.PlatformInfo platformInfo)
		{
			// All five dependencies are required. The checks run before any event subscription, so
			// a null argument throws before this instance attaches handlers anywhere.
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

			if (messageProvider == null)
			{
				throw new ArgumentNullException("messageProvider");
			}

			if (platformInfo == null)
			{
				throw new ArgumentNullException("platformInfo");
			}

			_settingsProvider = settingsProvider;
			_userProfileManager = userProfileManager;
			_errorReportingService = errorReportingService;
			_messageProvider = messageProvider;
			_platform = platformInfo;

			_calibrationBackup = new CalibrationBackup(_errorReportingService, _userProfileManager);

			_resourceManager = new LocalizedResourceManager();

			_keyboardManager = new KeyboardManager();
			// Reads Application.Current.Resources, so the server must be constructed after the WPF
			// application object exists.
			_tecServerContext = new TecServerContext(_settingsProvider, _errorReportingService, Application.Current.Resources, _resourceManager);
			// Shutdown requests from the context go through the same path as the native quit
			// messages.
			_tecServerContext.ShutDownInvoked += OnTecServerShutDownInvoked;
			_tecServerContext.CurrentCultureChanged += TecServerContextOnCurrentCultureChanged;

			_userProfileManager.NewUserProfileCreated += OnNewUserProfileCreated;
			_userProfileManager.UserProfileSwitched += OnUserProfileSwitched;
			_userProfileManager.UserProfileChanged += OnUserProfileChanged;

			_messageProvider.MessageReceived += OnMessage;
			// The ids are registered from shared identifiers, so quit and activate messages sent
			// under the same identifiers reach OnMessage as these numbers.
			_pmQuit = ProcessHelper.RegisterWindowMessage(PathsAndConstants.ServerQuitMessageIdentifier);
			_pmActivate = ProcessHelper.RegisterWindowMessage(PathsAndConstants.ServerActivateMessageIdentifier);

			_usbDeviceMonitor = new UsbDeviceMonitor(_messageProvider);
			// Watches a fixed list of twelve USB device kinds, plus HID devices. Status changes go
			// to the input aggregator, and CheckIsDriverStatus queries two of these kinds.
			_usbDeviceMonitor.AddMonitoringOfDevice(PlatformKnownUsbDevices.TobiiIsPlatform);
			_usbDeviceMonitor.AddMonitoringOfDevice(PlatformKnownUsbDevices.TobiiIsPlatformRev2);
			_usbDeviceMonitor.AddMonitoringOfDevice(PlatformKnownUsbDevices.TobiiIsPlatformUsb);
			_usbDeviceMonitor.AddMonitoringOfDevice(PlatformKnownUsbDevices.TobiiIs4);
			_usbDeviceMonitor.AddMonitoringOfDevice(PlatformKnownUsbDevices.TobiiIs4ISeries);
			_usbDeviceMonitor.AddMonitoringOfDevice(PlatformKnownUsbDevices.TobiiIs4PcEyeMini);
			_usbDeviceMonitor.AddMonitoringOfDevice(PlatformKnownUsbDevices.JoyCableA6700);
			_usbDeviceMonitor.AddMonitoringOfDevice(PlatformKnownUsbDevices.JoyCable2);
			_usbDeviceMonitor.AddMonitoringOfDevice(PlatformKnownUsbDevices.CxControllerRev1);
			_usbDeviceMonitor.AddMonitoringOfDevice(PlatformKnownUsbDevices.CxControllerRev2);
			_usbDeviceMonitor.AddMonitoringOfDevice(PlatformKnownUsbDevices.TobiiEyeXController);
			_usbDeviceMonitor.AddMonitoringOfDevice(PlatformKnownUsbDevices.TobiiPcEyeExplore);
			_usbDeviceMonitor.MonitorHid = true;

			// Register for device status changes
			_usbDeviceMonitor.DeviceStatusChanged += OnUsbDeviceStatusChanged;
			// The input aggregator is built before the eye tracker manager because the manager
			// takes it as an argument.
			_inputAggregator = new InputAggregator(new InputManager(new InputDeviceFactory(_platform)), _errorReportingService);

			var connectionFactory = new EyeTracking.EyeTrackerConnectionFactory();
			EyeTracking.IEyeTrackerConnection eyeTrackerConnection = connectionFactory.CreateConnection(_platform, _settingsProvider, _errorReportingService);

			// If the WMI query behind the watcher fails, the watcher stays null, the manager
			// receives null, and startup continues with only a warning.
			SecureDesktopWatcher secureDeskWatcher = null;
			try
			{
				secureDeskWatcher = new SecureDesktopWatcher();
			}
			catch (ManagementException exception)
			{
				_errorReportingService.LogWarn("There was a WMI problem during creating a desktop watcher", exception);
			}

			ServerSettings serverSettings = _settingsProvider.GetServerSettings();

			_eyeTrackerManager = new EyeTrackerManager(eyeTrackerConnection, _settingsProvider, _userProfileManager, errorReportingService, _usbDeviceMonitor, _inputAggregator, secureDeskWatcher, _calibrationBackup);

			// The manager can demand an immediate shutdown; the request goes to the same
			// ForceShutdown used for quit messages.
			_eyeTrackerManager.ImmediateShutdownRequest += (sender, args) => ForceShutdown();

			// Disabling the eye-tracking engine also makes the manager ignore connection attempts,
			// so no tracker is used in mouse-only mode.
			_eyeTrackerManager.IgnoreConnectionAttempts = serverSettings.DisableEyeTrackingEngine;

			_eyeTrackerManager.ShowCalibResultDialog += OnShowCalibResultDialog;
			_eyeTrackerManager.CalibrationStarted += OnCalibrationStarted;
			_eyeTrackerManager.CalibrationMoveToNextPoint += OnCalibrationMoveToNextPoint;
			_eyeTrackerManager.CalibrationCalculationStarted += OnCalibrationCalculationStarted;
			_eyeTrackerManager.CalibrationFinished += OnCalibrationFinished;
			_eyeTrackerManager.CalibrationChanged += OnCalibrationChanged;
			_eyeTrackerManager.CalibrationStateChanged += OnCalibrationStateChanged;
			_eyeTrackerManager.CalibrationSaved += OnCalibrationSaved;
			_eyeTrackerManager.CalibrationLoaded += OnCalibrationLoaded;
			_eyeTrackerManager.ConnectionStateChanged += OnConnectionStateChanged;
			_eyeTrackerManager.ConnectionRefused += OnTrackerConnectFailed;
			_eyeTrackerManager.ShowTrackStatusWindow += OnShowTrackStatusWindow;
			_eyeTrackerManager.HideTrackStatusWindow += OnHideTrackStatusWindow;
			_eyeTrackerManager.CalibPlaneChanged += OnCalibPlaneChanged;

			// Data distribution starts enabled. OnCalibrationStateChanged turns it off while a
			// calibration is running and back on afterwards.
			_eyeTrackerManager.DataDistributionEnabled = true;

			// Applies the current profile's tracked eye and calibration settings before any
			// connection is opened.
			UpdateEyeTrackerManagerConfiguration();

			_eyeTrackerManager.FirmwareUpgradeStarted += FirmwareUpgradeStartedHandler;
			_eyeTrackerManager.FirmwareUpgradeEnded += FirmwareUpgradeEndedHandler;
			_eyeTrackerManager.FirmwareUpgradeProgress += FirmwareUpgradeProgressHandler;

			// Registers the eye tracker manager for suspend and resume notifications derived from
			// the native message stream.
			this._powerManagement = new SystemSuspendStateEventNotifier(this._messageProvider);
			this._powerManagement.AddClient(_eyeTrackerManager);

			IKeyboardDevice keyboard = _inputAggregator.Keyboard;
			var inputActivityTime = keyboard.LastActivityTime;

			_errorReportingService.LogInfo("Initializing server interaction manager.");
			_interactionManager = new ServerInteractionManager(_tecServerContext, _settingsProvider, _userProfileManager, _errorReportingService);
			
			_errorReportingService.LogInfo("Adding mouse interaction engine.");
			// The mouse engine is always added; when it is disabled in settings it stays
			// registered but cannot drive interaction.
			var mouseEngine = new MouseInteractionEngine(_interactionManager, _inputAggregator, _errorReportingService)
				{
					CanDriveInteraction = !serverSettings.DisableMouseEngine
				};
			_interactionManager.AddInteractionEngine(mouseEngine);

			EyeTrackingInteractionEngine eyeTrackingEngine = null;
			// With eye tracking enabled, gaze data also feeds the presence detector, the gaze
			// engine is added, Gaze becomes the current method, and the facade receives the engine
			// and the detector. Otherwise Mouse is the method and the facade gets neither.
			if (!serverSettings.DisableEyeTrackingEngine)
			{
				this._presenceDetector = new FilterGToGPresenceDetector();
				this._eyeTrackerManager.GazeDataReceived += this._presenceDetector.NewGazeData;

				_errorReportingService.LogInfo("Adding eye-tracking interaction engine.");
				eyeTrackingEngine = new EyeTrackingInteractionEngine(_tecServerContext, _interactionManager, _eyeTrackerManager, this._presenceDetector);
				_interactionManager.AddInteractionEngine(eyeTrackingEngine);

				_interactionManager.CurrentInteractionMethod = InteractionMethod.Gaze;
				_serverFacade = new ServerFacade(_tecServerContext, _interactionManager, _userProfileManager, _eyeTrackerManager, _keyboardManager, _inputAggregator, eyeTrackingEngine, _presenceDetector);
			}
			else
			{
				_errorReportingService.LogInfo("Gaze Interaction engine is disabled.");
				_interactionManager.CurrentInteractionMethod = InteractionMethod.Mouse;
				_serverFacade = new ServerFacade(_tecServerContext, _interactionManager, _userProfileManager, _eyeTrackerManager, _keyboardManager, _inputAggregator);
			}

			_errorReportingService.LogInfo("Adding activation engines.");
			// Dwell and switch activation are always available; blink activation needs the gaze
			// engine and is added only when that engine exists.
			_interactionManager.AddActivationEngine(new DwellActivationEngine(_interactionManager, _eyeTrackerManager, mouseEngine));
			_interactionManager.AddActivationEngine(new SwitchActivationEngine(_interactionManager, _settingsProvider, _inputAggregator, _errorReportingService));
			if (eyeTrackingEngine != null)
			{
				_interactionManager.AddActivationEngine(new BlinkActivationEngine(_interactionManager, eyeTrackingEngine));
			}

			_licensingManager = new GazeInteractionLicensingManager();
			_licensingStrategy = new GazeInteractionLicensingStrategy(_licensingManager, _eyeTrackerManager);
			_licensingStrategy.LicenseRequested += LicensingStrategyOnLicenseRequested;
			// CheckConditions can raise LicenseRequested straight away. The handler's null check
			// passes because _licensingStrategy was assigned just before the subscription.
			_licensingStrategy.CheckConditions();

			_errorReportingService.LogInfo("Hosting the gaze interaction service.");
			// The queue processor is created here and handed to the hosted service; Dispose
			// disposes it last.
			_queueProcessor = new AsyncQueueProcessor<Action>("Eye control service processing thread");
			HostService(new EyeControlService(_tecServerContext, _interactionManager, _eyeTrackerManager, _keyboardManager, _errorReportingService, _licensingStrategy, _queueProcessor));

			/* Connect to the embedded service for the main interaction UI... */
			ClientSettings ourClientSettings = _settingsProvider.GetClientSettings(InternalClientName);
			// The internal client's settings are hidden from public view, take the server's global
			// log level, and are saved before TecClient.Init reads them.
			ourClientSettings.PubliclyVisible = false;
			ourClientSettings.GlobalLogLevel = _settingsProvider.GetServerSettings().GlobalLogLevel;
			_settingsProvider.Update(InternalClientName, ourClientSettings);
			var interactionManager = new ClientInteractionManager(_tecServerContext.MainDispatcher, _errorReportingService);
			// The in-process UI client is initialised with a bridge built from the same
			// server-side managers and licensing strategy that the hosted service uses.
			var eyeControlServiceBridge = new EyeControlServiceBridge(_tecServerContext, _interactionManager, interactionManager, _eyeTrackerManager, _keyboardManager, _errorReportingService, _licensingStrategy);
			Client.TecClient.Init(InternalClientName, String.Empty, eyeControlServiceBridge, false, interactionManager, _errorReportingService);

			var viewModel = new SystemControlWindowViewModel(_interactionManager, _userProfileManager, _platform);
			_systemControlWindow = new SystemControlWindow(viewModel);
			_errorReportingService.LogInfo("System Control Window initialized.");

			_windowsControlServer = new WindowsControlServer(_serverFacade, _errorReportingService);

			_gazeSelectionServer = new GazeSelectionServer(_serverFacade, _errorReportingService);

			// Input devices and the USB monitor are enabled only after every consumer above is
			// wired up, so early device events have handlers to reach.
			_inputAggregator.Mouse.Enabled = true;
			_inputAggregator.Keyboard.Enabled = true;
			_inputAggregator.Switch.Enabled = true;
			_errorReportingService.LogInfo("Enabling USB device monitor.");
			_usbDeviceMonitor.IsEnabled = true;

			// Windows control starts on or off according to the current profile's AutoStart
			// setting.
			_serverFacade.IsWindowsControlEnabled = _userProfileManager.GetCurrentUserProfile().GetSettings().WindowsControlSettings.AutoStart;

			// The tracker connection is opened lazily when the first client application registers;
			// see OnClientApplicationAdded.
			_interactionManager.ClientApplicationAdded += (sender, args) => OnClientApplicationAdded();

			_positionGuide = new PositionGuideStateMachine(_eyeTrackerManager, _userProfileManager);

			_eyeTrackerMonitor = new EyeTrackerMonitor(_errorReportingService, _eyeTrackerManager, _platform);
			_eyeTrackerMonitor.EyeTrackerConnectionFailed += EyeTrackerMonitorEyeTrackerConnectionFailed;
			_eyeTrackerMonitor.EyeTrackerDriverDisabled += EyeTrackerMonitorEyeTrackerDisabled;
			// A Timer created with only a callback has no due time, so it stays idle until
			// FirmwareUpgradeEndedHandler calls Change on it.
			_firmwareUpgradeTimeoutTimer = new Timer(FirmwareUpgradeTimerCallback);

			_usbDeviceDriverCheck = new UsbDeviceDriverCheck(_usbDeviceMonitor, _errorReportingService);
			// A due time of 0 runs the first driver check immediately on a pool thread; after that
			// it repeats every 10000 ms until Dispose.
			_checkIsDriverStatusTimer = new Timer(CheckIsDriverStatus, null, 0, 10 * 1000); // every 10th seconds

			_windowsEyeControl = new WindowsEyeControl();
			_windowsEyeControl.WindowsEyeControlSettingsChanged += OnWindowsEyeControlSettingsChanged;
			// The state is checked once at startup and then again on every settings change
			// reported by _windowsEyeControl.
			CheckWindowsEyeControlState();
		}

		/// <summary>
		/// The context is created and subscribed before the licensing strategy exists, so a culture
		/// change can arrive while _licensingStrategy is still null; this check covers that case.
		/// </summary>
		private void TecServerContextOnCurrentCultureChanged(object sender, EventArgs eventArgs)
		{
			if (this._licensingStrategy == null)
			{
				return;
			}

			this._licensingStrategy.ClearLicensingWindow();
		}

		/// <summary>
		/// Implements the IDisposable interface.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Initialize a shut down procedure.
		/// </summary>
		public void ForceShutdown()
		{
			// The shutting-down flag is set synchronously so the interaction manager sees it at
			// once. The slow part runs on a pool thread, so the caller, which may be the
			// dispatcher thread, is not blocked by the 3000 ms client wait.
			_errorReportingService.LogInfo("Server shutdown initiated.");
            
			if(_interactionManager != null)
			{
				_interactionManager.ServerIsShuttingDown = true;
			}

			// Shutdown server host in a background thread
			ThreadPool.QueueUserWorkItem((o) =>
				{
					// Skipped when the host was never created or is already closed, for example
					// when ForceShutdown is called a second time.
					if (_serviceHost != null && _serviceHost.State != CommunicationState.Closed)
					{
						try
						{
							_errorReportingService.LogInfo("Server shutdown, closing service host.");

							if (_interactionManager != null)
							{
								// Remote clients receive a ShuttingDown event and then a fixed
								// 3000 ms to react before the host is torn down. There is no early
								// exit if they disconnect sooner.
								if (_interactionManager.HasRemoteClients)
								{
									_errorReportingService.LogWarn("Shutting down communication channel before all clients are disconnected, will wait maximum 3000 ms for clients to respond.");
									_interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.ShuttingDown);
									Thread.Sleep(3000);
									_errorReportingService.LogWarn("Server still active after timeout.");
								}
							}

							// An InvalidOperationException from tearing down the host is logged,
							// and application shutdown still proceeds below.
							_serviceHost.Abort();
							_serviceHost.Close();
						}
						catch (InvalidOperationException ex)
						{
							_errorReportingService.LogWarn("There was a problem closing the service host.", ex);
						}
					}

					// We need to shutdown the application from the same thread as the application was started
					_errorReportingService.LogInfo("Server shutdown, proceeding with application shutdown.");
					// Application.Shutdown has to run on the dispatcher thread. Invoke blocks this
					// pool thread until the main thread is free to run it.
					_tecServerContext.MainDispatcher.Invoke(new Action(() => Application.Current.Shutdown()));
				});
		}

		/// <summary>
		/// Copies only when the source exists and the destination does not, so an existing profile
		/// calibration is never overwritten. With an empty or missing source, the method only logs.
		/// </summary>
		private void SafeCopyCalibrationFile(string source, string destination)
		{
			_errorReportingService.LogInfoFormat("Copying calibration file '{0}' to '{1}'", source, destination);
			if (!string.IsNullOrEmpty(source) && File.Exists(source) && !string.IsNullOrEmpty(destination) && !File.Exists(destination))
			{
				File.Copy(source, destination);
			}
		}

		/// <summary>
		/// Returns the first visible calibration window, or null if none is shown; it is used as
		/// the owner of calibration message boxes.
		/// </summary>
		private static DranemexCalibProcWindow GetCalibrationWindow()
		{
			var calibWindow = Application.Current.Windows.OfType<DranemexCalibProcWindow>()
														 .Where(x => x.IsVisible)
														 .FirstOrDefault();
			return calibWindow;
		}

		private void OnClientApplicationAdded()
		{
			// Re-posts itself to the dispatcher, so the _isTrackingStarted check and update always
			// run on one thread and only the first client opens the connection.
			if (!_tecServerContext.MainDispatcher.CheckAccess())
			{
				_tecServerContext.MainDispatcher.BeginInvoke(new Action(OnClientApplicationAdded));
				return;
			}

			if (_isTrackingStarted == false)
			{
				_isTrackingStarted = true;

				_eyeTrackerManager.OpenConnection();
			}
		}

		private void Dispose(bool disposing)
		{
			// Manager events are unhooked before the manager is disposed, and windows are closed
			// before the servers, facade and managers behind them. _powerManagement is disposed
			// only inside the manager block.
			if (disposing)
			{
				if (this._positionGuide != null)
				{
					this._positionGuide.Dispose();
				}

				if (this._windowsEyeControlCompatibilityMessageBox != null)
				{
					// The Closed handler is removed before closing, so closing during disposal
					// never records a quench in server settings.
					this._windowsEyeControlCompatibilityMessageBox.Closed -= this.WindowsEyeControlCompatibilityMessageBoxOnClosed;    
					this._windowsEyeControlCompatibilityMessageBox.Close();
					this._windowsEyeControlCompatibilityMessageBox = null;
				}

				if (_eyeTrackerManager != null)
				{
					_eyeTrackerManager.ShowCalibResultDialog -= OnShowCalibResultDialog;
					_eyeTrackerManager.CalibrationStarted -= OnCalibrationStarted;
					_eyeTrackerManager.CalibrationMoveToNextPoint -= OnCalibrationMoveToNextPoint;
					_eyeTrackerManager.CalibrationCalculationStarted -= OnCalibrationCalculationStarted;
					_eyeTrackerManager.CalibrationFinished -= OnCalibrationFinished;
					_eyeTrackerManager.CalibrationChanged -= OnCalibrationChanged;
					_eyeTrackerManager.CalibrationStateChanged -= OnCalibrationStateChanged;
					_eyeTrackerManager.CalibrationSaved -= OnCalibrationSaved;
					_eyeTrackerManager.CalibrationLoaded -= OnCalibrationLoaded;
					_eyeTrackerManager.ConnectionStateChanged -= OnConnectionStateChanged;
					_eyeTrackerManager.ConnectionRefused -= OnTrackerConnectFailed;
					_eyeTrackerManager.ShowTrackStatusWindow -= OnShowTrackStatusWindow;
					_eyeTrackerManager.HideTrackStatusWindow -= OnHideTrackStatusWindow;
					_eyeTrackerManager.CalibPlaneChanged -= OnCalibPlaneChanged;

					_eyeTrackerMonitor.EyeTrackerConnectionFailed -= EyeTrackerMonitorEyeTrackerConnectionFailed;
					_eyeTrackerManager.FirmwareUpgradeStarted -= FirmwareUpgradeStartedHandler;
					_eyeTrackerManager.FirmwareUpgradeEnded -= FirmwareUpgradeEndedHandler;
					_eyeTrackerManager.FirmwareUpgradeProgress -= FirmwareUpgradeProgressHandler;
					if (this._presenceDetector != null)
					{
						// Removing a method-group delegate matches on target and method, so this
						// detaches the exact handler that was added in the constructor.
						this._eyeTrackerManager.GazeDataReceived -= this._presenceDetector.NewGazeData;
					}

					_powerManagement.Dispose();
				}

				if (_systemControlWindow != null)
				{
					_systemControlWindow.Close();
					_systemControlWindow = null;
				}

				if (_windowsControlServer != null)
				{
					_windowsControlServer.Dispose();
				}

				if (_gazeSelectionServer != null)
				{
					_gazeSelectionServer.Dispose();
				}

				if (_serverFacade != null)
				{
					_serverFacade.Dispose();
				}

				if (_interactionManager != null)
				{
					_interactionManager.Dispose();
				}

				if (_eyeTrackerManager != null)
				{
					_eyeTrackerManager.Dispose();
				}

				if (_eyeTrackerMonitor != null)
				{
					_eyeTrackerMonitor.Dispose();
				}

				if (_checkIsDriverStatusTimer != null)
				{
					_checkIsDriverStatusTimer.Dispose();
					_checkIsDriverStatusTimer = null;
				}

				if (_firmwareUpgradeTimeoutTimer != null)
				{
					_firmwareUpgradeTimeoutTimer.Dispose();
				}

				if (this._licensingStrategy != null)
				{
					this._licensingStrategy.LicenseRequested -= this.LicensingStrategyOnLicenseRequested;
					this._licensingStrategy.Dispose();
				}

				if (_licensingManager != null)
				{
					_licensingManager.Dispose();
				}

				if (_windowsEyeControl != null)
				{
					_windowsEyeControl.WindowsEyeControlSettingsChanged -= OnWindowsEyeControlSettingsChanged;
					_windowsEyeControl.Dispose();
				}

				if (_queueProcessor != null)
				{
					_queueProcessor.Dispose();
				}

			}
		}

		private void OnTecServerShutDownInvoked(object sender, EventArgs e)
		{
			ForceShutdown();
		}

		private void HostService(IEyeControlService eyeControlService)
		{
			_errorReportingService.LogInfo("HostService() called.");
			// The service instance is passed as a singleton, so every call reaches this one
			// object; ForceShutdown later aborts and closes the host.
			_serviceHost = new ServiceHost(eyeControlService, new Uri[] { });
			_serviceHost.Open();
		}

		/// <summary>
		/// Gives a new profile its own calibration file. The source is the base profile's
		/// calibration file, when one is named, or the shared server file. For example, basing a
		/// profile on "A" whose CalibrationFileName is "a.cal" copies the calibration folder's
		/// a.cal. An empty file name on the base profile falls back to the server path.
		/// </summary>
		private void OnNewUserProfileCreated(object sender, NewUserProfileCreatedEventArgs e)
		{
			// Copy calibration file
			var sourceCalibrationFileName = PathsAndConstants.ServerCalibrationFilePath;
			if (!string.IsNullOrEmpty(e.BasedOnUserProfileName))
			{
				sourceCalibrationFileName = _userProfileManager.GetUserProfile(e.BasedOnUserProfileName).GetSettings().CalibrationFileName;
			}

			var calibrationFileNameForUserProfile = Path.Combine(PathsAndConstants.ServerCalibrationFolder, e.UserProfile.UserProfile.CalibrationFileName);
			var sourcePath = Path.Combine(PathsAndConstants.ServerCalibrationFolder, sourceCalibrationFileName);
			if (string.IsNullOrEmpty(sourceCalibrationFileName))
			{
				sourcePath = PathsAndConstants.ServerCalibrationFilePath;
			}

			// The copy is skipped when the profile's file already exists. A backup is made either
			// way, and then the tracker configuration is refreshed.
			SafeCopyCalibrationFile(sourcePath, calibrationFileNameForUserProfile);

			_calibrationBackup.BackupFile(calibrationFileNameForUserProfile, BackupFolder.Backup);
			UpdateEyeTrackerManagerConfiguration();
		}

		private void OnUserProfileSwitched(object sender, UserProfileSwitchedEventArgs e)
		{
			_errorReportingService.LogDebugFormat("Active user profile changed to '{0}'.", e.CurrentUserProfileName);
			// Passing true loads the new profile's calibration only while the tracker is
			// connected. Otherwise OnConnectionStateChanged loads it on the next connection.
			UploadCalibration(true);
			UpdateEyeTrackerManagerConfiguration();
		}

		private void OnUserProfileChanged(object sender, UserProfileChangedEventArgs e)
		{
			UpdateEyeTrackerManagerConfiguration();
		}

		private void OnMessage(object sender, NativeMessageEventArgs e)
		{
			// WM_CLOSE and the broadcast quit message both shut down, the activate message
			// triggers activation, and any other message is ignored.
			if (e.Message.Msg == (int)WindowsMessage.WM_CLOSE)
			{
				_errorReportingService.LogInfo("Close message received, possibly from installer, shutting down server.");
				ForceShutdown();
			}
			else if (e.Message.Msg == _pmQuit)
			{
				_errorReportingService.LogInfo("Broadcasted quit message received, shutting down server.");
				ForceShutdown();
			}
			else if (e.Message.Msg == _pmActivate)
			{
				_interactionManager.TriggerActivation();
			}
		}

		private void OnUsbDeviceStatusChanged(object sender, UsbDeviceStatusChangedEventArgs e)
		{
			_inputAggregator.DeviceStatusChanged(e.Device, e.Status);
		}

		/// <summary>
		/// Handles event when show calib result dialog, shows the dialog.
		/// </summary>
		/// <param name="sender">Is the sender of teh event.</param>
		/// <param name="e">Contains information on the event, main result and what buttons "Yes" and "No" should do.</param>
		private void OnShowCalibResultDialog(object sender, CalibResultDialogEventArgs e)
		{
			// Uses synchronous Invoke rather than BeginInvoke. The dialog is modal, and
			// e.PointsForRecalibration must be set before the raising code continues and reads it.
			if (!_tecServerContext.MainDispatcher.CheckAccess())
			{
				_tecServerContext.MainDispatcher.Invoke(new Action(() => this.OnShowCalibResultDialog(sender, e)));
				return;
			}
			
			CalibResultWindow calibResultWindow = new CalibResultWindow(e.IsInteractive, _errorReportingService);
			calibResultWindow.UpdateCalibrationResult(_eyeTrackerManager.GetLatestCalibResult(), e.IsOneEyed, e.DetectedEye, e.Grade);
			var calibWindow = Application.Current.Windows.OfType<DranemexCalibProcWindow>()
														 .Where(x => x.IsVisible)
														 .ToList();
			calibResultWindow.Owner = calibWindow.FirstOrDefault();
			bool? showModelDialog = calibResultWindow.ShowModalDialog(); 
			// Recalibration points are passed back only when the dialog returns true. A false or
			// null result leaves e untouched.
			if (showModelDialog.HasValue && showModelDialog.Value)
			{
				e.PointsForRecalibration = calibResultWindow.PointsForRecalibration;
			}
		}

		private void OnCalibrationStarted(object sender, EventArgs e)
		{
			_interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.CalibrationStarted);
		}

		private void OnCalibrationMoveToNextPoint(object sender, CalibrationNextPointEventArgs calibrationNextPointEventArgs)
		{
			_interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.NextCalibrationPoint, calibrationNextPointEventArgs.NextPoint);
		}

		private void OnCalibrationCalculationStarted(object sender, EventArgs eventArgs)
		{
			_interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.CalibrationCalculationStarted);
		}

		private void OnCalibrationFinished(object sender, CalibrationFinishedEventArgs e)
		{
			// Success and Aborted are silent. Any other outcome shows a localized warning, but
			// only when the event asks for it. The outcome is sent to clients in every case.
			if (e.ShowDialogOnError)
			{
				switch (e.Outcome)
				{
					case CalibrationOperationOutcome.Success:
					case CalibrationOperationOutcome.Aborted:
						break;
					case CalibrationOperationOutcome.NotEnoughPoints:
						this.ShowCalibrationFinishedMessage("Notification_CalibrationNotEnoughData");
						break;
					case CalibrationOperationOutcome.NoStimuliSelected:
						this.ShowCalibrationFinishedMessage("Notification_CalibrationStimuliNotSelected");
						break;
					default:
						this.ShowCalibrationFinishedMessage("Notification_InternalError");
						break;
				}
			}

			_interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.CalibrationFinished, e.Outcome);
		}

		private void ShowCalibrationFinishedMessage(string infoTextKey)
		{
			// Marshals with Invoke, so the calling thread waits until the warning call returns on
			// the dispatcher.
			if (!_tecServerContext.MainDispatcher.CheckAccess())
			{
				_tecServerContext.MainDispatcher.Invoke(new Action(() => this.ShowCalibrationFinishedMessage(infoTextKey)));
				return;
			}

			TecMessageBox.ShowWarn((string)Application.Current.FindResource(infoTextKey), GetCalibrationWindow(), _errorReportingService);
		}

		private void OnCalibrationChanged(object sender, CalibrationChangedEventArgs e)
		{
			_interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.CalibrationChanged, e.CalibrationResult);
		}

		private void OnCalibrationStateChanged(object sender, CalibrationStateChangedEventArgs e)
		{
			// While calibration runs, gaze data distribution is off and interaction is suspended.
			// Both are restored when CalibrationOngoing becomes false.
			_eyeTrackerManager.DataDistributionEnabled = !e.CalibrationOngoing;
			_interactionManager.SuspendInteraction(e.CalibrationOngoing);
		}

		private void OnCalibrationSaved(object sender, CalibrationFileEventArgs e)
		{
			if (e.Success)
			{
				_errorReportingService.LogDebugFormat("Saved calibration file '{0}'", e.FilePath);
			}
			else
			{
				_errorReportingService.LogErrorFormat(e.Exception, "Saving of the calibration file '{0}' failed", e.FilePath);
			}

			// Only a successful save of the shared server file is mirrored into the profile; a
			// save to any other path, or a failed save, stops here after logging.
			if (!e.Success || !e.FilePath.Equals(PathsAndConstants.ServerCalibrationFilePath))
			{
				return;
			}

			var currentUserProfile = _userProfileManager.GetCurrentUserProfile();
			var calibrationFileNameForCurrentUserProfile = Path.Combine(PathsAndConstants.ServerCalibrationFolder, currentUserProfile.GetSettings().CalibrationFileName);
			// The lock object comes from the event arguments, so this copy is serialized with
			// whatever else locks on it. The profile file is deleted first because File.Copy
			// without overwrite fails on an existing target.
			lock (e.CalibrationFileLockObject)
			{
				try
				{
					// Copy file
					if (File.Exists(calibrationFileNameForCurrentUserProfile))
					{
						File.Delete(calibrationFileNameForCurrentUserProfile);
					}

					File.Copy(PathsAndConstants.ServerCalibrationFilePath, calibrationFileNameForCurrentUserProfile);
					_errorReportingService.LogInfoFormat("Copied server calibration file to '{0}'", calibrationFileNameForCurrentUserProfile);

					this._calibrationBackup.BackupFile(calibrationFileNameForCurrentUserProfile, BackupFolder.Backup);
					_errorReportingService.LogInfoFormat("Created backup of file '{0}'", calibrationFileNameForCurrentUserProfile);

				}
				catch (Exception exception)
				{
					// File-system and permission failures are logged and swallowed. Any other
					// exception type is rethrown to the code that raised the event.
					if (exception is FileNotFoundException || exception is DirectoryNotFoundException || exception is IOException || exception is UnauthorizedAccessException || exception is NotSupportedException)
					{
						_errorReportingService.LogErrorFormat(exception, "Failed to copy calibration file to '{0}'", calibrationFileNameForCurrentUserProfile);
					}
					else
					{
						throw;
					}
				}
			}
		}

		private void OnCalibrationLoaded(object sender, CalibrationFileEventArgs e)
		{
			if (e.Success)
			{
				_errorReportingService.LogInfoFormat("Loaded calibration file '{0}'", e.FilePath);
			}
			else
			{
				// A missing file, whether thrown directly or wrapped as the inner exception, is
				// logged as a warning; other load failures are logged as errors.
				if (e.Exception is FileNotFoundException || e.Exception.InnerException is FileNotFoundException)
				{
					_errorReportingService.LogWarnFormat(e.Exception, "Loading of the calibration file '{0}' failed", e.FilePath);
				}
				else
				{
					_errorReportingService.LogErrorFormat(e.Exception, "Loading of the calibration file '{0}' failed", e.FilePath);
				}
			}

			// A failed load of a profile file falls back to the shared server file. A failed load
			// of the server file itself is not retried, so this cannot loop.
			if (!e.Success && !e.FilePath.Equals(PathsAndConstants.ServerCalibrationFilePath))
			{
				this._eyeTrackerManager.LoadCalibrationFromFile(PathsAndConstants.ServerCalibrationFilePath);
			}
		}

		private void FirmwareUpgradeStartedHandler(object sender, FirmwareUpgradeStartedEventArgs e)
		{
			_interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.FirmwareUpgradeStarted);
		}

		private void FirmwareUpgradeEndedHandler(object sender, FirmwareUpgradeEndedEventArgs e)
		{
			// Only a successful upgrade starts the reboot wait. The timer is armed once (a period
			// of -1 means no repeat) for 120000 ms, and clients are told the exit code in every
			// case.
			if (e.ExitCode == FirmwareUpgradeResult.Success)
			{
				_isEyeTrackerRebootingAfterFirmwareUpgrade = true;
				_firmwareUpgradeTimeoutTimer.Change(FirmwareUpgradeTimeout, -1);    
			}
			
			_interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.FirmwareUpgradeEnded, e.ExitCode);
		}

		private void FirmwareUpgradeProgressHandler(object sender, FirmwareUpgradeProgressEventArgs e)
		{
			_interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.FirmwareUpgradeProgress, e.IsIndeterminate, e.Message, e.CurrentStep, e.NumberOfSteps, e.Percent);
		}

		/// <summary>
		/// Runs on a pool thread when the 120000 ms expire without a reconnection.
		/// </summary>
		private void FirmwareUpgradeTimerCallback(object state)
		{
			this.FirmwareUpgradeFinished();
		}

		private void FirmwareUpgradeFinished()
		{
			// Change(-1, -1) stops the timer. This runs from the timer callback or from
			// OnConnectionStateChanged, whichever comes first, and the second call only repeats
			// the same reset.
			_firmwareUpgradeTimeoutTimer.Change(-1, -1);
			_isEyeTrackerRebootingAfterFirmwareUpgrade = false;
		}

		private void OnShowTrackStatusWindow(object sender, ShowTrackStatusEventArgs e)
		{
			// Uses BeginInvoke, so the raiser does not wait for the window to be shown.
			if (!_tecServerContext.MainDispatcher.CheckAccess())
			{
				_tecServerContext.MainDispatcher.BeginInvoke(new Action(() => this.OnShowTrackStatusWindow(sender, e)));
				return;
			}

			Rect trackStatusArea = e.Settings.TrackStatusArea;
			// The first request creates the window at the requested area and tells clients it is
			// visible. Later requests reposition it only when persisted size and location are off,
			// and then update interactivity and bring it forward.
			if (_trackStatusWindow == null)
			{
				_trackStatusWindow = new TrackStatusWindow(_tecServerContext, _userProfileManager, _eyeTrackerManager, _platform);
				_trackStatusWindow.Closed += OnWindowClosed;
				_trackStatusWindow.UsePersistedSizeAndLocation = e.Settings.UsePersistedSizeAndLocation;
				_trackStatusWindow.IsInteractive = e.Settings.IsInteractive;
				_trackStatusWindow.Width = trackStatusArea.Width;
				_trackStatusWindow.Height = trackStatusArea.Height;
				_trackStatusWindow.Left = trackStatusArea.X;
				_trackStatusWindow.Top = trackStatusArea.Y;
				_trackStatusWindow.Show();
				_interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.TrackStatusVisibilityChanged, true);
			}
			else
			{
				if (!e.Settings.UsePersistedSizeAndLocation)
				{
					trackStatusArea = e.Settings.TrackStatusArea;
					_trackStatusWindow.Width = trackStatusArea.Width;
					_trackStatusWindow.Height = trackStatusArea.Height;
					_trackStatusWindow.Left = trackStatusArea.X;
					_trackStatusWindow.Top = trackStatusArea.Y;
				}

				_trackStatusWindow.IsInteractive = e.Settings.IsInteractive;
				_trackStatusWindow.Activate();
			}
		}

		private void OnHideTrackStatusWindow(object sender, EventArgs e)
		{
			// The null check runs before marshaling, so a hide request with no open window does
			// nothing on any thread.
			if (_trackStatusWindow == null)
			{
				return;
			}

			if (!_tecServerContext.MainDispatcher.CheckAccess())
			{
				_tecServerContext.MainDispatcher.BeginInvoke(new Action(() => this.OnHideTrackStatusWindow(sender, e)));
				return;
			}

			// Closed is unhooked first, so OnWindowClosed does not also run and clients get
			// exactly one visibility-false event.
			_trackStatusWindow.Closed -= OnWindowClosed;
			_trackStatusWindow.Close();
			_trackStatusWindow = null;
			_interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.TrackStatusVisibilityChanged, false);
		}

		/// <summary>
		/// Runs when the window is closed other than through OnHideTrackStatusWindow. It also tells
		/// the manager the window is no longer visible, which the hide path does not do.
		/// </summary>
		private void OnWindowClosed(object sender, EventArgs e)
		{
			((TrackStatusWindow)sender).Closed -= OnWindowClosed;
			_trackStatusWindow = null;
			_eyeTrackerManager.IsTrackStatusVisible = false;
			_interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.TrackStatusVisibilityChanged, false);
		}

		private void OnTrackerConnectFailed(object sender, EventArgs e)
		{
			// Connection failures are expected during a firmware upgrade and while the tracker
			// reboots afterwards, so they are ignored then.
			if (_eyeTrackerManager.IsFirmwareUpgradeInProgress || _isEyeTrackerRebootingAfterFirmwareUpgrade)
			{
				return;
			}

			_tecServerContext.MainDispatcher.BeginInvoke(new Action(() =>
			{
				if (_eyeTrackerManager.SystemSupportsEyeTrackerRestartRequest)
				{
					// Whenever we have the appropriate plugin installed - the server will try
					// to restart the eye tracking service as the first course of action
					BroadcastEyeTrackerRestartRequest();
				}
				else
				{
					// Otherwise we should just notify the client and show the notification icon
					const bool connected = false;
					_interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.TrackerConnectionStateChanged, connected);

					// ...and then show a message box telling the user what to do
					var msg = (string)Application.Current.FindResource("Notification_EyeTrackerConnectFailed");
					// When a remote client is registered, its name is put in front of the text,
					// giving for example "Name:" then a line break and then the localized message.
					string name = GetRemoteClientName();
					if (!string.IsNullOrEmpty(name))
					{
						msg = string.Format("{0}:{1}{2}", name, Environment.NewLine, msg);
					}

					ServerSettings serverSettings = _settingsProvider.GetServerSettings();
					if (!serverSettings.QuenchedMessageTypes.Contains("TrackerConnectFailed"))
					{
						// Any earlier failure box is closed first, so at most one is open. Ticking
						// "do not show again" stores the key, and later failures skip the box.
						HideConnectionFailureDialog();
						bool doNotShowAgain;
						TecMessageBox.ShowQuenchableError(msg, out doNotShowAgain, out _connectionFailureMessageBox, _errorReportingService);
						if (doNotShowAgain)
						{
							serverSettings.QuenchedMessageTypes.Add("TrackerConnectFailed");
							_settingsProvider.Update(serverSettings);
						}
					}
				}
			}));
		}

		private void EyeTrackerMonitorEyeTrackerConnectionFailed(object sender, EventArgs eventArgs)
		{
			// Received this call a result of the native process monitor detecting that the eye
			// tracking service process terminated unexpectedly, so we attempt to restart
			// the client
			BroadcastEyeTrackerRestartRequest();
		}

		private void EyeTrackerMonitorEyeTrackerDisabled(object sender, EventArgs eventArgs)
		{
			// If the eye tracking service has unintentionally been disabled, enable it again
			_eyeTrackerManager.BroadcastEnableDriverRequest();
		}

		private void BroadcastEyeTrackerRestartRequest()
		{
			_eyeTrackerManager.BroadcastEyeTrackerRestartRequest();
		}

		private string GetRemoteClientName()
		{
			// Iterates through each ClientApplication object held by the InteractionManager. Returns the ClientName of the first
			// ClientApplication object that is running remotely, otherwise returns null.
			foreach (ClientApplication client in _interactionManager.ClientByChannel.Values)
			{
				if (client.IsRemote && !string.IsNullOrEmpty(client.ClientName))
				{
					return client.ClientName;
				}
			}

			return null;
		}

		/// <summary>
		/// Events from senders that are not an EyeTrackerManager are ignored. Clients are told the
		/// new connection state on both connect and disconnect.
		/// </summary>
		private void OnConnectionStateChanged(object sender, EventArgs e)
		{
			EyeTrackerManager manager = sender as EyeTrackerManager;
			if (manager == null)
			{
				return;
			}

			if (manager.IsConnected)
			{
				// After firmware upgrade did execute successfully, a new connection has been established. We are now finished.
				if (_isEyeTrackerRebootingAfterFirmwareUpgrade)
				{
					// A reconnection after a successful firmware upgrade ends the reboot wait
					// early and stops the timeout timer.
					this.FirmwareUpgradeFinished();
				}

				// Passing false skips the connection check, since the manager has just reported
				// that it is connected.
				UploadCalibration(false);
			}

			if (manager.IsConnected)
			{
				HideConnectionFailureDialog();
			}

			_interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.TrackerConnectionStateChanged, manager.IsConnected);
		}

		private void OnCalibPlaneChanged(object sender, EventArgs e)
		{
			// Clients receive the calibration plane converted to a screen size rather than the raw
			// plane.
			Size calibPlaneSize = CalibPlaneHelper.GetScreenSizeFromCalibPlane(_eyeTrackerManager.CalibPlane);
			_interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.CalibrationPlaneChanged, calibPlaneSize);
		}

		private void UploadCalibration(bool checkConnection)
		{
			var currentUserProfile = _userProfileManager.GetCurrentUserProfile();
			var calibrationFileNameForCurrentUserProfile = Path.Combine(PathsAndConstants.ServerCalibrationFolder, currentUserProfile.GetSettings().CalibrationFileName);

			// If the profile has no calibration file yet, the server file is copied into its
			// place, and this time the server file itself is loaded.
			if (!File.Exists(calibrationFileNameForCurrentUserProfile))
			{
				SafeCopyCalibrationFile(PathsAndConstants.ServerCalibrationFilePath, calibrationFileNameForCurrentUserProfile);
				calibrationFileNameForCurrentUserProfile = PathsAndConstants.ServerCalibrationFilePath;
			}

			try
			{
				if (!checkConnection || _eyeTrackerManager.IsConnected)
				{
					_eyeTrackerManager.LoadCalibrationFromFile(calibrationFileNameForCurrentUserProfile);
				}
			}
			catch (InvalidOperationException ex)
			{
				// Failures of this kind are logged at info level only and are not passed to the
				// caller.
				_errorReportingService.LogInfoFormat(ex, "Could not load calibration from file: '{0}'.", calibrationFileNameForCurrentUserProfile);
			}
		}

		private void UpdateEyeTrackerManagerConfiguration()
		{
			_errorReportingService.LogDebug("Updating eye tracker manager configuration");

			var currentUserProfile = _userProfileManager.GetCurrentUserProfile().GetSettings();
			// The profile's tracked eye is converted by name, through ToString and Enum.Parse.
			// Each member name used there must also exist in Eye, or Parse throws an
			// ArgumentException.
			_eyeTrackerManager.ActiveEye = (Eye)Enum.Parse(typeof(Eye), currentUserProfile.TrackedEye.ToString());
			_eyeTrackerManager.SetCalibrationSettings(currentUserProfile.CalibrationSettings, false);
		}

		private void HideConnectionFailureDialog()
		{
			if (!_tecServerContext.MainDispatcher.CheckAccess())
			{
				_tecServerContext.MainDispatcher.BeginInvoke(new Action(this.HideConnectionFailureDialog));
				return;
			}

			// The reference is not cleared after Close, so the field keeps pointing at the last
			// box shown.
			if (_connectionFailureMessageBox != null)
			{
				_connectionFailureMessageBox.Close();
			}
		}

		private void CheckIsDriverStatus(object state)
		{
			// Timer callbacks run on pool threads. If an earlier check is still running, for
			// example blocked on the message box, this tick is skipped.
			if (_isCheckingIsDriverStatus)
			{
				return;
			}

			_isCheckingIsDriverStatus = true;

			try
			{
				// Only the two original device kinds are examined. The driver check is told
				// whether at least one of them is currently Enabled.
				var isDriverIsDeviceConnected = _usbDeviceMonitor.GetDeviceStatus(PlatformKnownUsbDevices.TobiiIsPlatform) == UsbDeviceStatus.Enabled;
				var isDriverRev2IsDeviceConnected = _usbDeviceMonitor.GetDeviceStatus(PlatformKnownUsbDevices.TobiiIsPlatformRev2) == UsbDeviceStatus.Enabled;
				if (!_usbDeviceDriverCheck.TobiiDeviceDriverIsOk(isDriverIsDeviceConnected || isDriverRev2IsDeviceConnected))
				{
					_errorReportingService.LogWarn("Restore the Tobii IS driver");
					if (WindowsSecurityUtils.UserAccountControlPromptEnabled)
					{
						// MessageBox.Show blocks this pool thread until it is dismissed. The guard
						// flag stops later ticks from starting more checks meanwhile.
						MessageBox.Show(_resourceManager.GetTranslation("Notification_EyeTrackerDriverError"), "Gaze Interaction Software");
					}

					try
					{
						// Starting the restore returns at once. Cancelling the UAC prompt raises
						// the Win32Exception handled below, and both handled exceptions are only
						// logged.
						UsbDeviceDriverCheck.RunUacDriverRestore(_errorReportingService);
						return;
					}
					catch (InvalidOperationException ioe)
					{
						_errorReportingService.LogWarn("Swallowing invalid operation exception from RunUacDriverRestore.", ioe);
					}
					catch (System.ComponentModel.Win32Exception win32)
					{
						_errorReportingService.LogWarn("The user might have cacelled out of the driver restore, swallowing Win32Exception.", win32);
					}
				}
			}
			finally
			{
				// Runs on every path, including the early return after the restore, so the next
				// tick can check again.
				_isCheckingIsDriverStatus = false;    
			}
		}
		
		private void LicensingStrategyOnLicenseRequested(object sender, LicenseRequestedEventArgs args)
		{
			if (this._licensingStrategy == null)
			{
				return;
			}
			// The manager is marked unlicensed exactly when a license is requested, and the
			// licensing window is shown only in that case.
			this._eyeTrackerManager.Unlicensed = args.RequestLicense;
			if (args.RequestLicense)
			{
				this._licensingStrategy.ShowLicensingWindow(true);
			}
		}

		private void OnWindowsEyeControlSettingsChanged(object sender, EventArgs eventArgs)
		{
			CheckWindowsEyeControlState();
		}

		private void CheckWindowsEyeControlState()
		{
			// Events from _windowsEyeControl can arrive off the UI thread, so the call is
			// re-posted to the application dispatcher.
			if (!Application.Current.Dispatcher.CheckAccess())
			{
				Application.Current.Dispatcher.BeginInvoke(new Action(this.CheckWindowsEyeControlState));
				return;
			}

			// Nothing is shown unless _windowsEyeControl reports that it is running.
			if (this._windowsEyeControl == null || !this._windowsEyeControl.IsRunning)
			{
				return;
			}

			var message = this._resourceManager.GetTranslation("Notification_WindowsEyeControlCompatibilityMessage");
			var title = this._resourceManager.GetTranslation("Common_Information");

			// An existing box is unhooked and closed before a new one may be shown, so at most one
			// is open, and closing it here never records a quench.
			if (this._windowsEyeControlCompatibilityMessageBox != null)
			{
				this._windowsEyeControlCompatibilityMessageBox.Closed -= this.WindowsEyeControlCompatibilityMessageBoxOnClosed;
				this._windowsEyeControlCompatibilityMessageBox.Close();
			}
			
			if (!this._settingsProvider.GetServerSettings().QuenchedMessageTypes.Contains(WindowsEyeControlCompatibilityQuenchKey))
			{
				// The box is non-modal, so this method returns at once; the user's choice is
				// handled in the Closed handler.
				this._windowsEyeControlCompatibilityMessageBox = TecMessageBox.ShowNonModal(message, title, true, MessageBoxButton.OK, TecMessageBoxSeverity.Information, null, this._errorReportingService);
				this._windowsEyeControlCompatibilityMessageBox.Closed += this.WindowsEyeControlCompatibilityMessageBoxOnClosed;
			}
		}

		private void WindowsEyeControlCompatibilityMessageBoxOnClosed(object sender, EventArgs eventArgs)
		{
			// Reads Quench from the box currently stored in the field. When set, the key is saved
			// and later checks skip the message.
			if (this._windowsEyeControlCompatibilityMessageBox.Quench)
			{
				var serverSettings = this._settingsProvider.GetServerSettings();
				serverSettings.QuenchedMessageTypes.Add(WindowsEyeControlCompatibilityQuenchKey);
				this._settingsProvider.Update(serverSettings);
			}
		}
	}
}
