/*
 * Runs a tray-resident settings client. Initialize loads resources, registers with the TecClient
 * server, subscribes to tracker, calibration and interaction events, builds the notify-icon menu
 * and opens a listener for arguments sent by later instances. Server and tracker events can arrive
 * off the UI thread, so handlers post their UI changes through the dispatcher. _isConnected holds
 * the last known connection state, which captions and new windows read. The settings window is
 * created on demand from the tray, a registered window message or a -ShowSettings argument, and is
 * dropped when it closes; CleanUp undoes startup once, guarded by _isInitialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using Tobii.QuavaRia.Client;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.SingleInstanceApplication;
using Tobii.QuavaRia.EyeControlOptions.Presentation;
using Tobii.QuavaRia.EyeControlOptions.Utilities;
using Tobii.QuavaRia.EyeControlOptions.Utilities.Logging;
using ZalreRia.SharedComponents.Localization;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Settings = Tobii.QuavaRia.Client.Settings;
using WindowsControlSettings = Tobii.QuavaRia.Client.WindowsControlSettings;

namespace Tobii.QuavaRia.EyeControlOptions
{
    internal class App : ApplicationBase
    {
        /// <summary>
        /// Firmware upgrade list handed to each new MainWindow and taken back from it when that
        /// window closes, so the list outlives individual windows.
        /// </summary>
        private IList<string> _firmwareUpgradeKnownEyeTrackerList = new List<string>();

        /// <summary>
        /// Name passed to RegisterWindowMessage; the id it returns, kept in _pmShowSettings, is
        /// what OnMessage matches.
        /// </summary>
        private const string ShowSettingsMsgId = "Tobii.QuavaRia.EyeControlOptions.ShowSettings";

        private LocalizedResourceManager _resourceManager;

        /// <summary>
        /// Set by OnSessionEnding; when it is true, CleanUp leaves the tray icon undisposed.
        /// </summary>
        private bool _pendingSessionEnd;
        private NotifyIcon _notifyIcon;
        private MainWindow _mainWindow;
        private MessageWindow _messageWindow;
        private int _pmShowSettings;
        /// <summary>
        /// Last connection state, written on the UI thread by SetIsConnected and read for captions
        /// and for newly created windows.
        /// </summary>
        private bool _isConnected;
        /// <summary>
        /// Set only at the end of Initialize and cleared at the start of CleanUp. ParseArguments
        /// ignores input while it is false, and CleanUp runs at most once per true phase.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Set when calibration is started from an open window; OnCalibrationFinished consumes it
        /// once.
        /// </summary>
        private bool _showMainWindowAfterCalibration;
        /// <summary>
        /// Scheduler for the UI synchronization context, captured in Initialize; OnShowSettings
        /// runs its window work on it.
        /// </summary>
        private TaskScheduler _uiScheduler;
        private InputArgumentsReader _inputArgumentReader;

        /// <summary>
        /// Tray menu items are kept as fields so that their text and enabled state can be changed
        /// after the menu is built.
        /// </summary>
        private MenuItem _trackStatusMenuItem;
        private MenuItem _windowsCtrlMenuItem;
        private MenuItem _pauseTrackingMenuItem;
        private MenuItem _startCalibrationMenuItem;
        private MenuItem _showSettingsMenuItem;
        private MenuItem _exitMenuItem;

        /// <summary>
        /// Handles arguments from this process or, through
        /// OnNewInputArgumentReceivedFromOtherInstance, from a second launch.
        /// </summary>
        public override void ParseArguments(string[] args)
        {
            // Only parse arguments when fully initialized
            if(_isInitialized)
            {
                // -ShowSettings is checked on its own and does not stop the checks below, so it
                // can be combined with one Windows control flag. Matching ignores case.
                if(args.Contains("-ShowSettings", StringComparer.InvariantCultureIgnoreCase))
                {
                    OnShowSettings(this, EventArgs.Empty);
                }

                // Only the first matching Windows control flag is applied, because each branch
                // returns. For example, "-StartWindowsControl -StopWindowsControl" enables control
                // and ignores the stop flag.
                if(args.Contains("-AutoStartWindowsControl", StringComparer.InvariantCultureIgnoreCase))
                {
                    WindowsControlSettings wcs = Settings.CurrentUser.GetProfile().WindowsControlSettings;
                    // Auto start enables control only when a tracker is available and the user's
                    // profile asks for it. Otherwise the flag does nothing, but it still stops the
                    // later checks.
                    if(EyeTracker.IsAvailable && wcs.AutoStart)
                    {
                        WindowsControl.IsEnabled = true;
                    }
                    return;
                }

                if (args.Contains("-StartWindowsControl", StringComparer.InvariantCultureIgnoreCase))
                {
                    WindowsControl.IsEnabled = true;
                    return;
                }

                if (args.Contains("-StopWindowsControl", StringComparer.InvariantCultureIgnoreCase))
                {
                    WindowsControl.IsEnabled = false;
                    return;
                }
            }
        }

        protected override void Initialize()
        {
            // Forces software rendering for the whole process before any window is created.
            RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
            // Loads App.xaml before anything calls FindResource, which the caption and menu text
            // getters depend on.
            LoadApplicationResources();
            // The app lives in the tray, so closing the settings window must not end the process;
            // only an explicit Shutdown does.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            #region Init Error reporting and log provider
            // If the logger cannot be added, the failure is traced and startup continues without
            // the event log sink.
            try
            {
                ErrorReportingService.AddLogger(new EventViewerLogger(PathsAndConstants.EyeControlOptionsEventLog));
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error: Failed to init Tobii Gaze Interaction Settings logging.", ex);
            }
            #endregion

            _messageWindow = new MessageWindow();
            _messageWindow.MessageReceived += OnMessage;
            // Window message id that lets another process ask this one to raise the settings
            // window.
            _pmShowSettings = ProcessHelper.RegisterWindowMessage(ShowSettingsMsgId);

            AssemblyInfo executingAssemblyInfo = new AssemblyInfo(Assembly.GetExecutingAssembly());
            // The localized resource assembly is loaded at the same version as this executable, so
            // an install with mismatched versions makes Assembly.Load throw here.
            Assembly sourceAssembly = Assembly.Load(
                string.Format(
                    "Tobii.QuavaRia.LocalizedResources, Version={0}, Culture=neutral", 
                    executingAssemblyInfo.AssemblyVersion));
            _resourceManager = new LocalizedResourceManager();
            _resourceManager.SetSourceAssembly(sourceAssembly);

            // Needs _resourceManager, so it must follow the lines above; it is called again on
            // every culture change.
            SetServerCommunicationTimeoutFriendlyErrorMessage();

            // Registers with the server under the fixed application name, then flags this client
            // as supporting Windows control and hides it from public listing.
            TecClient.Init("Gaze Interaction Settings");
            ClientSettings settings = Settings.CurrentClient.GetSettings();
            settings.SupportsWindowsControl = true;
            settings.PubliclyVisible = false;
            Settings.CurrentClient.UpdateSettings(settings);

            // Applied once by hand so that resources match the server's culture before the tray
            // menu reads them.
            OnCurrentCultureChanged(this, EventArgs.Empty);
            TecClient.CurrentCultureChanged += OnCurrentCultureChanged;
            TecClient.InteractionModeChanged += OnInteractionModeChanged;
            TrackStatus.VisibilityChanged += OnTrackStatusVisiblityChanged;
            EyeTracker.ConnectionStateChanged += OnConnectionStateChanged;
            WindowsControl.IsEnabledChanged += OnWindowsControlIsEnabledChanged;
            Calibration.Finished += OnCalibrationFinished;
            TecClient.ServerIsShuttingDown += OnServerIsShuttingDown;

            // Must come before OnReregistered and before the fault handler is attached, since both
            // use the menu item fields created here.
            HostTrayIcon();

            TecClient.CommunicationFaulted += OnCommunicationFaulted;
            TecClient.Reregistered += OnReregistered;
            // Called directly so the placeholder menu texts are replaced with live state and the
            // connection state is set.
            OnReregistered(this, EventArgs.Empty);

            _uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            // Uses the same identifier that Startup passes to SingleInstanceContext, so arguments
            // forwarded by a second launch reach ParseArguments here.
            _inputArgumentReader = new InputArgumentsReader("82F44B73-7D7A-4F78-9794-241447882456");
            _inputArgumentReader.NewInputArgumentReceived += OnNewInputArgumentReceivedFromOtherInstance;
            _inputArgumentReader.Open();

            // Set last so that ParseArguments only acts once every field above is ready.
            _isInitialized = true;
        }

        private void SetServerCommunicationTimeoutFriendlyErrorMessage()
        {
            // Skipped while no resource manager exists; otherwise the inherited timeout message is
            // set to the translated text.
            if (_resourceManager != null)
            {
                ServerCommunicationTimeoutFriendlyMessage = _resourceManager.GetTranslation("Notification_ServerCommunicationTimeoutError");
            }
        }

        private void OnServerIsShuttingDown(object sender, EventArgs e)
        {
            ErrorReportingService.LogInfo("Gaze Interaction Settings recieved OnServerIsShuttingDown event.");
            // Posted to the dispatcher because the event may come from a non-UI thread.
            Dispatcher.BeginInvoke((Action) Shutdown);
        }

        /// <summary>
        /// Marks the client as disconnected and disables the settings entry until OnReregistered
        /// enables it again.
        /// </summary>
        private void OnCommunicationFaulted(object sender, CommunicationFaultedEventArgs e)
        {
            SetIsConnected(false);
            _showSettingsMenuItem.Enabled = false;
            if (_mainWindow != null)
            {
                _mainWindow.ViewModel.HasConnectionToServer = false;
            }
        }

        /// <summary>
        /// Refreshes the three toggle texts from current server state, then restores the connection
        /// flags. It runs after every re-registration and once from Initialize.
        /// </summary>
        private void OnReregistered(object sender, EventArgs e)
        {
            _pauseTrackingMenuItem.Text = GetPauseTrackingMenuItemText(TecClient.InteractionMode);
            _trackStatusMenuItem.Text = GetTrackStatusMenuItemText(TrackStatus.IsVisible);
            _windowsCtrlMenuItem.Text = GetWindowsCtrlMenuItemText(WindowsControl.IsEnabled);
            SetIsConnected(EyeTracker.IsConnected);
            _showSettingsMenuItem.Enabled = true;
            if (_mainWindow != null)
            {
                _mainWindow.ViewModel.HasConnectionToServer = true;
            }
        }

        private void SetIsConnected(bool isConnected)
        {
            // Posted to the dispatcher so callers on any thread can use it; as a result
            // _isConnected changes only on the UI thread.
            Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                _isConnected = isConnected;
                string appCaption = GetAppCaption(isConnected);
                // Tray text and items are left unchanged while the server is not running.
                if (_notifyIcon != null && TecClient.IsServerRunning)
                {
                    _notifyIcon.Text = appCaption;

                    _trackStatusMenuItem.Enabled = isConnected;
                    // Windows control stays clickable while it is on, even without a tracker, so
                    // the user can still turn it off.
                    _windowsCtrlMenuItem.Enabled = isConnected || WindowsControl.IsEnabled;
                    _pauseTrackingMenuItem.Enabled = isConnected;
                    _startCalibrationMenuItem.Enabled = isConnected;
                }
                if (_mainWindow != null)
                {
                    _mainWindow.ViewModel.IsConnected = isConnected;
                    _mainWindow.Title = appCaption;
                }
            }));
        }

        private void OnMessage(object sender, NativeMessageEventArgs e)
        {
            // Only the registered settings message is handled; all other messages are ignored.
            if (e.Message.Msg == _pmShowSettings)
            {
                OnShowSettings(this, EventArgs.Empty);
            }
        }

        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            // Recorded before the base handler runs, so CleanUp can tell that the session is
            // ending.
            _pendingSessionEnd = true;
            base.OnSessionEnding(e);
        }

        protected override void CleanUp()
        {
            // Returns early when Initialize never finished or CleanUp already ran, so a second
            // call does nothing.
            if (!_isInitialized)
            {
                return;
            }

            _isInitialized = false;

            if(_inputArgumentReader != null)
            {
                _inputArgumentReader.Close();
                _inputArgumentReader.Dispose();
            }

            try
            {
                // A failure while closing the client is logged with the localized message and does
                // not stop the rest of cleanup.
                TecClient.Close();
            }
            catch (Exception ex)
            {
                if (ErrorReportingService != null)
                {
                    string notificationErrorMessage = (string)Current.FindResource("Notification_ClientFrameworkCloseError");
                    ErrorReportingService.LogErrorFormat("{0}: {1}{1}{2}", notificationErrorMessage, Environment.NewLine, ex.Message);
                }
            }

            // The tray icon is disposed only on a normal exit, not when the Windows session is
            // ending.
            if (!_pendingSessionEnd)
            {
                if (_notifyIcon != null)
                {
                    _notifyIcon.Dispose();
                    _notifyIcon = null;    
                }
            }

            if (ErrorReportingService != null)
            {
                ((IDisposable)ErrorReportingService).Dispose();
            }
        }

        private void HostTrayIcon()
        {
            _notifyIcon = new NotifyIcon();
            // The icon is optional; without the resource the tray entry has no image.
            StreamResourceInfo iconResource = Application.GetResourceStream(new Uri(@"/QuavaRia.ico", UriKind.Relative));
            if (iconResource != null)
            {
                _notifyIcon.Icon = new Icon(iconResource.Stream);
            }

            // Seeds the cached state so the first captions and enabled flags match the tracker.
            _isConnected = EyeTracker.IsConnected;

            ContextMenu contextMenu = new ContextMenu();

            // Texts start from placeholder state (hidden, disabled, running) and are corrected by
            // the OnReregistered call in Initialize.
            _trackStatusMenuItem = new MenuItem(GetTrackStatusMenuItemText(false), OnToggleTrackStatus) { Enabled = _isConnected };
            contextMenu.MenuItems.Add(_trackStatusMenuItem);

            _windowsCtrlMenuItem = new MenuItem(GetWindowsCtrlMenuItemText(false), OnToggleWindowsControl) { Enabled = _isConnected || WindowsControl.IsEnabled };
            contextMenu.MenuItems.Add(_windowsCtrlMenuItem);

            _pauseTrackingMenuItem = new MenuItem(GetPauseTrackingMenuItemText(InteractionMode.Running), OnTogglePaused) { Enabled = _isConnected };
            contextMenu.MenuItems.Add(_pauseTrackingMenuItem);

            // A "-" item is drawn as a separator by the menu.
            contextMenu.MenuItems.Add(new MenuItem("-"));

            _startCalibrationMenuItem = new MenuItem(GetStartCalibrationMenuItemText(), OnCalibrate) { Enabled = _isConnected };
            contextMenu.MenuItems.Add(_startCalibrationMenuItem);

            contextMenu.MenuItems.Add(new MenuItem("-"));

            // Settings and Exit are enabled whatever the tracker connection.
            _showSettingsMenuItem = new MenuItem(GetShowSettingsMenuItemText(), OnShowSettings);
            contextMenu.MenuItems.Add(_showSettingsMenuItem);

            _exitMenuItem = new MenuItem(GetExitMenuItemText(), OnExitHandler);
            contextMenu.MenuItems.Add(_exitMenuItem);

            _notifyIcon.ContextMenu = contextMenu;
            _notifyIcon.Text = GetAppCaption(_isConnected);
            _notifyIcon.Visible = true;
            // A double click opens settings. Every single click, including each half of a double
            // click, calls FocusDesktop.
            _notifyIcon.MouseDoubleClick += OnTrayDoubleClick;
            _notifyIcon.MouseClick += (o, args) => DesktopHelper.FocusDesktop();
        }

        private void OnTrayDoubleClick(object sender, MouseEventArgs e)
        {
            // Only the left button opens settings.
            if(e.Button == MouseButtons.Left)
            {
                OnShowSettings(sender, e);
            }
        }

        /// <summary>
        /// Guards against re-entry into OnShowSettings; it is set while the window task is built
        /// and scheduled, and cleared in the finally block.
        /// </summary>
        private bool IsManipulatingWindow { get; set; }

        private void OnShowSettings(object sender, EventArgs e)
        {
            if (IsManipulatingWindow)
            {
                // Probably nothing we can do to resolve a re-entrancy
                ErrorReportingService.LogWarn("Reentrancy in OnShowSettings");
                return;
            }

            try
            {
                IsManipulatingWindow = true;
                // Window work runs as a task on _uiScheduler, so callers on any thread, such as
                // the message window or another instance, get the window built on the UI thread.
                Task t = new Task(() =>
                {
                    // Only one window exists at a time: it is created when absent, otherwise the
                    // existing one is restored and activated.
                    if (_mainWindow == null)
                    {
                        try
                        {
                            _mainWindow = new MainWindow(_resourceManager, ErrorReportingService,
                                _firmwareUpgradeKnownEyeTrackerList);
                        }
                        catch (QuavaRiaException)
                        {
                            // A QuavaRiaException from the constructor abandons this request; the
                            // next request tries again.
                            _mainWindow = null;
                            IsManipulatingWindow = false;
                            return;
                        }

                        StreamResourceInfo iconResource = Application.GetResourceStream(new Uri(@"/QuavaRia.ico", UriKind.Relative));
                        if (iconResource != null)
                        {
                            _mainWindow.Icon = BitmapFrame.Create(iconResource.Stream);
                        }

                        // The closing handler hands the firmware list back and clears _mainWindow.
                        _mainWindow.Closing += OnMainWindowClosing;
                        // Caption and view model start from the cached state, since connection
                        // events before this point had no window to update.
                        _mainWindow.Title = GetAppCaption(_isConnected);
                        _mainWindow.ViewModel.IsConnected = _isConnected;

                        _mainWindow.Show();
                    }
                    else
                    {
                        // A minimized window is restored before activation so the request is
                        // visible.
                        if (_mainWindow.WindowState == WindowState.Minimized)
                        {
                            _mainWindow.WindowState = WindowState.Normal;
                        }
                        _mainWindow.Activate();
                    }

                    Licensing.BringWindowToTop();
                });
                // Exceptions thrown inside the task are not caught here; the catch below covers
                // only building and starting it.
                t.Start(_uiScheduler);
            }
            catch (Exception ex)
            {
                ErrorReportingService.LogWarn("Error in OnShowSettings", ex);
            }
            finally
            {
                IsManipulatingWindow = false;
            }
        }
        
        private void OnMainWindowClosing(object sender, CancelEventArgs e)
        {
            if (_mainWindow != null)
            {
                // Keeps the closing window's list so the next window starts with it.
                _firmwareUpgradeKnownEyeTrackerList = _mainWindow.FirmwareUpgradeKnownEyeTrackerList;
                _mainWindow.Closing -= OnMainWindowClosing;
                // Cleared so that the next OnShowSettings creates a new window.
                _mainWindow = null;
            }
        }

        private void OnExitHandler(object sender, EventArgs e)
        {
            Shutdown();
        }

        private static void OnToggleWindowsControl(object sender, EventArgs e)
        {
            WindowsControl.IsEnabled = !WindowsControl.IsEnabled;
        }

        private static void OnTogglePaused(object sender, EventArgs e)
        {
            // Paused becomes Running; any other mode becomes Paused.
            TecClient.InteractionMode = TecClient.InteractionMode == InteractionMode.Paused
                                            ? InteractionMode.Running
                                            : InteractionMode.Paused;
        }

        private void OnInteractionModeChanged(object sender, InteractionModeChangedEventArgs e)
        {
            // The event may arrive off the UI thread, so the menu change is posted to the
            // dispatcher.
            Current.Dispatcher.BeginInvoke((Action) (() =>
                                                       {
                                                           _pauseTrackingMenuItem.Text =
                                                               GetPauseTrackingMenuItemText(e.InteractionMode);
                                                       }));
        }

        private static void OnToggleTrackStatus(object sender, EventArgs e)
        {
            // Toggles based on current visibility; the menu text is updated later by
            // OnTrackStatusVisiblityChanged.
            if (TrackStatus.IsVisible)
            {
                TrackStatus.Hide();
            }
            else
            {
                TrackStatus.Show();
            }
        }

        private void OnTrackStatusVisiblityChanged(object sender, VisibilityChangedEventArgs e)
        {
            Current.Dispatcher.BeginInvoke((Action) (() =>
                                                       {
                                                           _trackStatusMenuItem.Text =
                                                               GetTrackStatusMenuItemText(e.IsVisible);
                                                       }));
        }

        private void OnCalibrate(object sender, EventArgs e)
        {
            // With the window open, calibration goes through its view model, and the window is
            // restored afterward if calibration succeeds.
            if (_mainWindow != null)
            {
                _mainWindow.ViewModel.CalibSettingsViewModel.Calibrate(false);
                _showMainWindowAfterCalibration = true;
            }
            else
            {
                // Without a window, the profile's settings are used with both result and error
                // dialogs forced on, after a stimulus check.
                CalibrationSettings settings = Settings.CurrentUser.GetProfile().CalibrationSettings;
                settings.ShowResultDialog = true;
                settings.ShowErrorDialog = true;
                if (VerifyCalibrationStimuli(settings))
                {
                    Calibration.Calibrate(settings);
                }
            }
        }

        internal bool VerifyCalibrationStimuli(CalibrationSettings settings)
        {
            // Fails for image stimuli with an empty or missing image file, and for video stimuli
            // with an empty or missing video file; every other stimulus type passes. For example,
            // Image with an empty path shows the warning and returns false.
            if ((settings.StimulusType == CalibrationStimulusType.Image && (String.IsNullOrEmpty(settings.PrimaryImageStimulusPath) || !File.Exists(settings.PrimaryImageStimulusPath))) ||
                (settings.StimulusType == CalibrationStimulusType.Video && (String.IsNullOrEmpty(settings.PrimaryVideoStimulusPath) || !File.Exists(settings.PrimaryVideoStimulusPath))))
            {
                string body = (string)FindResource("Notification_CalibrationStimuliNotSelected");
                string caption = (string)FindResource("Common_UnableToStartCalibration");
                MessageBox.Show(body, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }

        private void OnCalibrationFinished(object sender, CalibrationFinishedEventArgs e)
        {
            Current.Dispatcher.BeginInvoke((Action) (() =>
            {
                if (_mainWindow == null)
                {
                    // If the window was closed during calibration, the flag stays set.
                    return;
                }

                if (_showMainWindowAfterCalibration)
                {
                    // Consumed on any outcome, so a failed calibration does not carry the flag
                    // over to the next one.
                    _showMainWindowAfterCalibration = false;
                    if (e.Outcome == CalibrationOperationOutcome.Success)
                    {
                        // Only a minimized window is restored and activated; a window in any other
                        // state is left untouched.
                        if (_mainWindow.WindowState == WindowState.Minimized)
                        {
                            _mainWindow.WindowState = WindowState.Normal;
                            _mainWindow.Activate();
                        }
                    }
                }
            }));
        }

        private void OnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            // Uses the tracker connection flag from the event rather than querying EyeTracker.
            SetIsConnected(e.IsConnectedToEyeTracker);
        }

        private void OnCurrentCultureChanged(object sender, EventArgs currentCultureChangedEventArgs)
        {
            // Reads the culture from the server and swaps the translated strings into the
            // application resources.
            CultureInfo culture = TecClient.CurrentCulture;
            _resourceManager.ApplyResources(culture, Current.Resources);
            SetServerCommunicationTimeoutFriendlyErrorMessage();
            
            // Workaround to get the correct Title and NotifyIcon texts when application
            // is started outside the language specified.
            // The FindResource result in error if this are not executed after the CultureChange event is finished.
            Dispatcher.BeginInvoke((Action) UpdateUiStrings);
        }

        private void OnWindowsControlIsEnabledChanged(object sender, IsEnabledChangedEventArgs e)
        {
            Current.Dispatcher.BeginInvoke((Action) (() =>
                                                      {
                                                          _windowsCtrlMenuItem.Text =
                                                              GetWindowsCtrlMenuItemText(e.IsEnabled);
                                                          // Follows the same rule as SetIsConnected, but reads
                                                          // EyeTracker.IsConnected directly instead of the
                                                          // cached flag.
                                                          _windowsCtrlMenuItem.Enabled = EyeTracker.IsConnected || e.IsEnabled;
                                                      }));
        }

        private void OnNewInputArgumentReceivedFromOtherInstance(object sender, InputArgumentsReceivedEventArgs inputArgumentReceivedEventArgs)
        {
            ParseArguments(inputArgumentReceivedEventArgs.Args.ToArray());
        }

        #region Resources / Translation

        public override void LoadApplicationResources()
        {
            LoadResourceDictionary("App.xaml");
        }

        /// <summary>
        /// Rereads every caption and menu text from live state, so the strings come from the newly
        /// applied resources.
        /// </summary>
        private void UpdateUiStrings()
        {
            string appCaption = GetAppCaption(_isConnected);
            if (_notifyIcon != null)
            {
                _notifyIcon.Text = appCaption;
            }
            if (_mainWindow != null)
            {
                _mainWindow.Title = appCaption;
            }
            _trackStatusMenuItem.Text = GetTrackStatusMenuItemText(TrackStatus.IsVisible);
            _windowsCtrlMenuItem.Text = GetWindowsCtrlMenuItemText(WindowsControl.IsEnabled);
            _pauseTrackingMenuItem.Text = GetPauseTrackingMenuItemText(TecClient.InteractionMode);
            _startCalibrationMenuItem.Text = GetStartCalibrationMenuItemText();
            _showSettingsMenuItem.Text = GetShowSettingsMenuItemText();
            _exitMenuItem.Text = GetExitMenuItemText();
        }

        #region Caption info

        /// <summary>
        /// Produces the fixed application name, " - ", then the localized text for Common_Connected
        /// or Common_NotConnected.
        /// </summary>
        private string GetAppCaption(bool isConnected)
        {
            string isConnectedString;
            if (isConnected)
            {
                isConnectedString = (string)FindResource("Common_Connected");
            }
            else
            {
                isConnectedString = (string)FindResource("Common_NotConnected");
            }

            string appCaption = String.Format(
                "{0} - {1}",
                "Gaze Interaction Settings",
                isConnectedString);
            return appCaption;
        }

        /// <summary>
        /// The menu text names the action opposite to the current state: visible gives the hide
        /// text, hidden gives the show text.
        /// </summary>
        private string GetTrackStatusMenuItemText(bool isVisible)
        {
            string trackStatusMenuItemText;
            if (isVisible)
            {
                trackStatusMenuItemText = (string)FindResource("TrackStatus_Hide");
            }
            else
            {
                trackStatusMenuItemText = (string)FindResource("TrackStatus_Show");
            }
            return trackStatusMenuItemText;
        }

        /// <summary>
        /// Enabled gives the disable text; disabled gives the enable text.
        /// </summary>
        private string GetWindowsCtrlMenuItemText(bool isEnabled)
        {
            string windowsCtrlMenuItemText;
            if (isEnabled)
            {
                windowsCtrlMenuItemText = (string)FindResource("WindowsControl_Disable");
            }
            else
            {
                windowsCtrlMenuItemText = (string)FindResource("WindowsControl_Enable");
            }
            return windowsCtrlMenuItemText;
        }

        /// <summary>
        /// Paused gives the resume text; any other mode gives the pause text.
        /// </summary>
        private string GetPauseTrackingMenuItemText(InteractionMode currentInteractionMode)
        {
            string pauseTrackingMenuItemText;
            if (currentInteractionMode == InteractionMode.Paused)
            {
                pauseTrackingMenuItemText = (string)FindResource("Common_EyeControl_Resume");
            }
            else
            {
                pauseTrackingMenuItemText = (string)FindResource("Common_EyeControl_Pause");
            }
            return pauseTrackingMenuItemText;
        }

        private string GetStartCalibrationMenuItemText()
        {
            string startCalibrationMenuItemText;
            startCalibrationMenuItemText = (string)FindResource("Calibration_StartCalibration");
            return startCalibrationMenuItemText;
        }

        private string GetShowSettingsMenuItemText()
        {
            string showSettingsMenuItemText;
            showSettingsMenuItemText = (string)FindResource("Common_ShowSettings");
            return showSettingsMenuItemText;
        }

        private string GetExitMenuItemText()
        {
            string exitMenuItemText;
            exitMenuItemText = (string)FindResource("Common_Exit");
            return exitMenuItemText;
        }
        #endregion Caption info

        #endregion Resources / Translation
    }
}
