/*
 * Hosts the server process as a WPF application that keeps running without windows. Initialize
 * builds settings and user-profile storage, logging, analytics and statistics, overrides Mouse
 * Keys, creates the TecServer and opens a listener for arguments sent later, then releases a named
 * semaphore. OnStartup reads the platform info that Initialize creates, starts the Notifier after
 * a delay on eye-tracker platforms and relaunches clients recorded before a crash. Unhandled
 * dispatcher exceptions are logged and passed to OnUnhandledException, which records running
 * clients, requests a relaunch and force-shuts the TecServer. CleanUp saves settings, disposes
 * resources and restores the user's earlier Mouse Keys settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Analytics;
using Tobii.QuavaRia.Common.Platform;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Common.SingleInstanceApplication;
using Tobii.QuavaRia.PlatformServices.Win32;
using Tobii.QuavaRia.Server.Logging;
using Tobii.QuavaRia.Server.Relaunchers;
using Tobii.QuavaRia.Server.Settings;
using Tobii.QuavaRia.Utilities.Application;
using Tobii.QuavaRia.Utilities.Settings;
using ZalreRia.ReLaunch;
using ZalreRia.SharedComponents.Logging;
using ZalreRia.SharedComponents.Utilities.MouseKeysWrappers;

namespace Tobii.QuavaRia.Server
{
    class ServerApplication : ApplicationBase
    {
        private const string ApplicationStatisticsName = "TDGazeInteraction";
        /// <summary>
        /// Named semaphore with an initial count of 0 and a maximum of 1. It stays unsignaled until
        /// Initialize reaches its last step, so anything waiting on this name learns when setup is
        /// complete.
        /// </summary>
        readonly Semaphore _semaphore = new Semaphore(0, 1, PathsAndConstants.ServerExecutable);

        private IErrorReportingService _errorReportingService;
        private TecServer _tecServer;
        private IProvideSettings _settingsProvider;
        private IManageUserProfileCollection _userProfileManager;
        private MessageWindow _messageWindow;
        private bool _showLog;
        private InputArgumentsReader _inputArgumentsReader;
        private MouseKeysWrapper _mouseKeys;
        private MouseKeysSettings _previousMouseKeysSettings;
        private PlatformInfo _platformInfo;
        /// <summary>
        /// Launchers keyed by process name. OnUnhandledException stores the names of launchers that
        /// are running, and LaunchClients looks the stored names up here.
        /// </summary>
        private IDictionary<string, ILauncher> _clientLaunchers;
        /// <summary>
        /// Holds the process names of clients that were running when a crash was handled.
        /// LaunchClients reads this list and then clears it.
        /// </summary>
        private LaunchableClientsStorage _launchableClientsStorage;
        
        public ServerApplication(IErrorReportingService errorReportingService)
        {
            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }
            _errorReportingService = errorReportingService;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            DispatcherUnhandledException += ApplicationOnDispatcherUnhandledException;

            // Tell TE to close this process last, otherwise it may cause trouble with COM-calls
            if (!Kernel32.SetProcessShutdownParameters(0x1FF, Kernel32.SHUTDOWN_NORETRY))
            {
                _errorReportingService.LogWarn("Failed to set server process shutdown last in queue.");
            }

            _launchableClientsStorage = new LaunchableClientsStorage();
            CommunicatorLauncher communicatorLauncher = new CommunicatorLauncher();
            // Only the communicator launcher is registered, so it is the only client that can be
            // recorded and relaunched.
            _clientLaunchers = new Dictionary<string, ILauncher>
                {
                    {communicatorLauncher.ProcessName, communicatorLauncher}
                };
        }

        public override void LoadApplicationResources()
        {
            ResourceDictionary resource = new ResourceDictionary();
            resource.Source = new Uri("ServerApplication.xaml", UriKind.Relative);

            // When this resource is put in the merge list of this class only ServerApplication.xaml content will be in that array...
            this.Resources = resource;
            base.LoadApplicationResources();
        }

        public override void ParseArguments(string[] args)
        {
            // Sets _showLog when any argument equals "-log", ignoring case. For example, {"-LOG"}
            // gives true and {"-logs"} gives false. A later call replaces the value, but the flag
            // is read only in Initialize, so arguments that arrive after startup do not open the
            // log.
            _showLog = args.FirstOrDefault(s => string.Equals("-log", s, StringComparison.InvariantCultureIgnoreCase)) != null;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            // _platformInfo is created in Initialize, so this check depends on Initialize having
            // run first. The Notifier start waits five seconds on a thread-pool task and does not
            // block startup.
            if (_platformInfo.PlatformType == PlatformType.EyeTracker)
            {
                Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(5000);
                        LaunchNotifier();
                    });
            }
            // Restarts clients that OnUnhandledException recorded as running; the work runs in the
            // background.
            LaunchClients();
        }

        protected override void Initialize()
        {
            // Force the graphics tier to Tier 1 (no hardware accelerations)
            RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;

            // This will keep our main message loop running regardless of windows, no matter if they are open or not.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            string[] args = Environment.GetCommandLineArgs();
            string[] modifiedArgs = new string[args.Length - 1]; // Skip the first input argument since it will be the executable path.
            Array.Copy(args, 1, modifiedArgs, 0, modifiedArgs.Length);
            ParseArguments(modifiedArgs);

            _settingsProvider = new SettingsManager(new SettingsRepository(PathsAndConstants.ServerSettingsFile));
            _userProfileManager = new UserProfileManager(new SettingsRepository(PathsAndConstants.UserProfilesFile), _errorReportingService);

            ServerSettings serverSettings = _settingsProvider.GetServerSettings();
            // The log window opens when either the command line or the saved settings ask for it.
            if (_showLog || serverSettings.ShowLogOnStartup)
            {
                LogForm.ShowLog("Tobii Gaze Interaction Server Log", _errorReportingService);
            }
            // Only a value that names a defined LogLevel member is applied; any other stored
            // number leaves the current level unchanged.
            if (Enum.IsDefined(typeof(LogLevel), serverSettings.GlobalLogLevel))
            {
                _errorReportingService.Level = (LogLevel)serverSettings.GlobalLogLevel;
            }

            // Analytics setup may write a new identifier into the settings, and statistics then
            // subscribe to settings changes, so both need the _settingsProvider created above.
            InitializeAnalytics(_errorReportingService);
            InitializeStatistics();

            _messageWindow = new MessageWindow();
            _mouseKeys = new MouseKeysWrapper();
            // The user's current Mouse Keys settings are kept so that CleanUp can put them back
            // after the server overrides them below.
            _previousMouseKeysSettings = _mouseKeys.GetSettings();
            MouseKeysSettings mouseKeysSettings = new MouseKeysSettings
                    {
                        IsAvailable = true,
                        IsMouseKeysOn = true,
                        IsReplaceNumbers = true,
                        MaxSpeed = 200,
                        TimeToMaxSpeed = 1000,
                        CtrlSpeed = 2,
                    };
            _mouseKeys.SetSettings(mouseKeysSettings);

            _platformInfo = new PlatformInfo(_errorReportingService);
            _tecServer = new TecServer(_settingsProvider, _userProfileManager, _errorReportingService, _messageWindow, _platformInfo);

            _inputArgumentsReader = new InputArgumentsReader("ED6DD935-3E71-42B6-B28C-D67ED989ED28");
            // The handler is attached before Open, so arguments received as soon as the reader
            // opens still reach ParseArguments.
            _inputArgumentsReader.NewInputArgumentReceived += InputArgumentsReaderOnNewInputArgumentReceived;
            _inputArgumentsReader.Open();

            _errorReportingService.LogInfo("Initialization complete.");
            AnalyticsManager.Instance.Record(AnalyticsEvent.SessionStarted, null);

            // This is the last step, so the semaphore signals only after every step above has
            // completed; an exception earlier leaves it unsignaled.
            _semaphore.Release();
        }

        /// <summary>
        /// Handles a crash in four steps: log the exception, remember which clients are running,
        /// request a relaunch, then force the TecServer down.
        /// </summary>
        protected override void OnUnhandledException(Exception ex)
        {
            if (_errorReportingService != null)
            {
                _errorReportingService.LogError("Unhandled exception.", ex);
            }


            // Each launcher that is still running has its process name stored, so LaunchClients
            // can start it again when the server starts.
            foreach (ILauncher launcher in _clientLaunchers.Values)
            {
                if (launcher.CheckIsRunning())
                {
                    _launchableClientsStorage.AddClient(launcher.ProcessName);
                }
            }

            ReLaunchHelper.ReLaunch("Tobii Gaze Interaction Server ran into a problem, restarting it!\nException: " + ex.Message);
            // _tecServer is null if the failure happens before Initialize creates it, so the call
            // is made only when it exists.
            if (_tecServer != null)
            {
                _tecServer.ForceShutdown();
            }
        }

        /// <summary>
        /// Settings and profiles are saved before their owners are disposed below. Each resource is
        /// null-checked, so fields that were never created are skipped.
        /// </summary>
        protected override void CleanUp()
        {
            if (_settingsProvider != null)
            {
                _settingsProvider.SaveSettings();
            }
            if (_userProfileManager != null)
            {
                _userProfileManager.SaveSettings();
            }

            if (_inputArgumentsReader != null)
            {
                _inputArgumentsReader.Close();
                _inputArgumentsReader.Dispose();
                _inputArgumentsReader = null;
            }

            if (_semaphore != null)
            {
                _semaphore.Close();
            }

            if (_tecServer != null)
            {
                _tecServer.Dispose();
                _tecServer = null;
            }

            if (_messageWindow != null)
            {
                _messageWindow.Dispose();
                _messageWindow = null;
            }

            if (_settingsProvider != null)
            {
                // The change handler added in InitializeStatistics is removed before the provider
                // is disposed.
                _settingsProvider.ServerSettingsChanged -= SettingsProviderServerSettingsChanged;
                _settingsProvider.Dispose();
                _settingsProvider = null;
            }

            if (_userProfileManager != null)
            {
                _userProfileManager.Dispose();
                _userProfileManager = null;
            }

            if (_errorReportingService != null)
            {
                ((IDisposable)_errorReportingService).Dispose();
                _errorReportingService = null;
            }

            // Mouse Keys are restored only when both the wrapper and the original settings were
            // captured in Initialize.
            if (_mouseKeys != null && _previousMouseKeysSettings != null)
            {
                _mouseKeys.SetSettings(_previousMouseKeysSettings);
            }

            // Session end is recorded, and analytics and statistics are shut down as the final
            // steps.
            AnalyticsManager.Instance.Record(AnalyticsEvent.SessionEnded, null);
            AnalyticsManager.Instance.Dispose();
            Stats.Close();
        }

        private void InputArgumentsReaderOnNewInputArgumentReceived(object sender, InputArgumentsReceivedEventArgs inputArgumentsReceivedEventArgs)
        {
            // Arguments from a later launch go through the same parsing as the command line.
            ParseArguments(inputArgumentsReceivedEventArgs.Args.ToArray());
        }

        private void InitializeStatistics()
        {
            Stats.Initialize(ApplicationStatisticsName);
            // From this point on, statistics and analytics follow GatherStatisticsEnabled whenever
            // the server settings change.
            _settingsProvider.ServerSettingsChanged += SettingsProviderServerSettingsChanged;
        }

        private void InitializeAnalytics(IErrorReportingService errorReportingService)
        {
            ServerSettings serverSettings = _settingsProvider.GetServerSettings();
            // On first run there is no identifier. A new GUID is created, gathering is switched on
            // by default and the settings are saved. Later runs reuse the stored identifier and
            // flag.
            if (string.IsNullOrEmpty(serverSettings.AnalyticsIdentifier))
            {
                serverSettings.AnalyticsIdentifier = Guid.NewGuid().ToString();
                serverSettings.GatherStatisticsEnabled = true;
                _settingsProvider.Update(serverSettings);
            }
            AnalyticsManager.Instance.Setup(serverSettings.AnalyticsIdentifier, serverSettings.GatherStatisticsEnabled, errorReportingService);
        }

        private void LaunchClients()
        {
            // Runs on the thread pool so startup is not held up. Clients launch one after another,
            // and each launch is awaited before the next starts.
            Task.Run(async () =>
            {
                try
                {
                    IEnumerable<string> clientsToLaunch = _launchableClientsStorage.GetClients();
                    // The storage is cleared right after it is read, so saved names are replayed
                    // only once, even if a launch then fails.
                    _launchableClientsStorage.ClearStorage();

                    if (clientsToLaunch != null && clientsToLaunch.Any())
                    {
                        foreach (string clientProcessName in clientsToLaunch)
                        {
                            // Names without a registered launcher, or that map to null, are
                            // skipped.
                            if (_clientLaunchers.ContainsKey(clientProcessName))
                            {
                                ILauncher launcher = _clientLaunchers[clientProcessName];
                                if (launcher != null)
                                {
                                    await launcher.Launch().ConfigureAwait(false);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure ends the loop, so clients after the failing one are not launched.
                    // The error is logged instead of escaping the task.
                    if (_errorReportingService != null)
                    {
                        _errorReportingService.LogError("Failed to launch clients!", ex);
                    }
                }
            });
        }

        private void LaunchNotifier()
        {
            string notifierPath = PathsAndConstants.NotifierExecutableLocation;

            try
            { //Check if the Notifier is already running
                // Only a Notifier in this process's session counts as running. An instance in
                // another session does not stop a new one from being started here.
                Process[] notifierProcess = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(notifierPath));
                var currentSessionId = Process.GetCurrentProcess().SessionId;
                if (notifierProcess.Any(process => process.SessionId == currentSessionId))
                {// Notifier might not be in Session 0 when server is running as service.
                    if (_errorReportingService != null)
                    {
                        _errorReportingService.LogInfo("Notifier is already running, won't try to start it.");
                    }

                    return;
                }
            }
            catch (Exception ex)
            {
                // If the check itself fails, the method carries on and tries to start the Notifier
                // anyway.
                if (_errorReportingService != null)
                {
                    _errorReportingService.LogWarn("Could not check if Notifier is running. Will attempt to start it.", ex);
                }
            }

            // An empty path or a missing file stops the method before any start attempt, and a
            // warning is logged.
            if (string.IsNullOrWhiteSpace(notifierPath))
            {
                if (_errorReportingService != null)
                {
                    _errorReportingService.LogWarn("Could not get the path to the Notifier executable from the registry (the key/value is either empty or simple does not exist)!");
                }

                return;
            }

            if (!File.Exists(notifierPath))
            {
                if (_errorReportingService != null)
                {
                    _errorReportingService.LogWarn("Could not find the Notifier executable! Check path: " + notifierPath);
                }

                return;
            }

            if (_errorReportingService != null)
            {
                _errorReportingService.LogInfo("Starting Notifier (path: " + notifierPath + ").");
            }

            try
            {
                // Start failures are logged as warnings and not rethrown, so the background task
                // ends quietly.
                Process.Start(notifierPath);
            }
            catch (Exception ex)
            {
                if (_errorReportingService != null)
                {
                    _errorReportingService.LogWarn("Could not start Notifier!", ex);
                }
            }
        }

        private void SettingsProviderServerSettingsChanged(object sender, ServerSettingsChangedEventArgs e)
        {
            // Keeps statistics and analytics in step with the saved GatherStatisticsEnabled flag.
            Stats.SetEnabled(e.Settings.GatherStatisticsEnabled);
            AnalyticsManager.Instance.IsEnabled = e.Settings.GatherStatisticsEnabled;
        }

        private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (_errorReportingService != null)
            {
                // Only logs the exception and does not start the relaunch path. The object is
                // passed as null when it is not an Exception.
                _errorReportingService.LogFatal("Unhandled appdomain exception", e.ExceptionObject as Exception);
            }
        }

        private void ApplicationOnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            if (_errorReportingService != null)
            {
                _errorReportingService.LogFatal("Unhandled exception", e.Exception);
            }
            // After logging, the crash path records clients, requests a relaunch and force-shuts
            // the TecServer. Marking the exception handled keeps WPF from treating it as unhandled
            // on the dispatcher.
            OnUnhandledException(e.Exception);
            e.Handled = true;
        }
    }
}
