/*
 * Hosts the gaze-selection application. OnStartup builds the settings, input hooks, eye-tracking
 * client, gaze data provider, kernel, taskbar model and docked taskbar window in dependency order.
 * It then shows the keyboard, goes straight to sleep or leaves the taskbar up. Sleep and Wakeup
 * mirror each other: they detach and reattach the same event handlers, disable and re-enable gaze
 * coordinates and hide or reshow the taskbar, with _isInSleep and _taskbarHiddenBeforeSleep
 * carrying state between the two calls. Session end, WM_CLOSE, a server shutdown request and
 * Restart all end in Shutdown, which saves settings and disposes the components; unhandled
 * exceptions log, may relaunch, and exit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Application;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.DisplayAreaHandling.EyeTrackedScreen;
using Tobii.GazeSelection.Common.Feedback;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.InputArgument;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Mouse;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.Common.Win8;
using Tobii.GazeSelection.Core;
using Tobii.GazeSelection.InputMethods;
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.TecSuiteInteraction;
using Tobii.GazeSelection.Taskbar;
using Tobii.GazeSelection.Taskbar.Model;
using Tobii.GazeSelection.Taskbar.Views;
using Tobii.GazeSelection.Taskbar.Views.BarWindows;
using Tobii.GazeSelection.Taskbar.ViewModels;
using ZalreRia.ReLaunch;
using ZalreRia.SharedComponents.Debug;
using ZalreRia.SharedComponents.Localization;
using ZalreRia.SharedComponents.Logging;
using ZalreRia.SharedComponents.Utilities;
using ZalreRia.SharedComponents.Utilities.Keyboard;
using ZalreRia.SharedComponents.Utilities.Mouse;
using MessageBox = System.Windows.MessageBox;

namespace Tobii.GazeSelection.Startup
{
    /// <summary>
    /// WPF application object that owns every long-lived component. It is also handed to the kernel
    /// as itself, so the kernel can call back into Sleep, Wakeup, ShowKeyboard, HideKeyboard and
    /// Restart.
    /// </summary>
    public class App : Application, IDisposable, IRestartable
    {
        /// <summary>
        /// Raised only from Sleep, before gaze coordinates are disabled and windows are closed, so
        /// subscribers can react while the app is still fully running.
        /// </summary>
        public event EventHandler<EventArgs> ApplicationSleep;

        /// <summary>
        /// Captured in OnStartup from the UI thread's synchronization context. Tasks scheduled on
        /// it run on the WPF dispatcher thread, and it stays null until startup has run.
        /// </summary>
        public TaskScheduler UserInterfaceScheduler { get; private set; }

        /// <summary>
        /// Passed to the kernel at startup and disposed in Dispose(true) if set; it must be
        /// assigned before OnStartup for the kernel to receive it.
        /// </summary>
        public InputArgumentsReader InputArgumentsReaderToBeDisposed { get; set; }

        /// <summary>
        /// Must be assigned before OnStartup runs. ShowTaskbarOnStartupOrWake and the end of
        /// OnStartup read it without a null check.
        /// </summary>
        public LaunchDetails LaunchDetails { get; set; }

        private GazeDataProvider _gazeDataProvider;
        private Model.TaskbarModel _model;
        private DockedWindow _dockedTaskbarWindow;
        private Kernel _kernel;
        private LocalizedResourceManager _resourceManager;
        private Model.CoordinateStarvationWorkflowSwitcher _coordinateStarvationWorkflowSwitcher;
        private SplashBarViewModel _splashBarViewModel;
        private SecureDesktopWatcher _secureDesktopWatcher;
        private KeyboardTypingController _keyboardTypingController;
        private MessageWindow _messageWindow;
        private TecSuiteClient _tecSuiteClient;
        private IDisplayPlaneProvider _displayPlaneProvider;
        private IDisplayAreaProvider _displayAreaProvider;
        private IDockWindowHandler _dockWindowHandler;
        private ITransparentCursor _transparentCursor;

        /// <summary>
        /// True between Sleep and the next Wakeup. ShowKeyboard uses it to wake first, HideKeyboard
        /// uses it to do nothing, and the crash handler uses it to skip the relaunch.
        /// </summary>
        private bool _isInSleep;
        /// <summary>
        /// Set by ForceCrash and read by OnUnhandledException to add the continuous-crash argument
        /// to the relaunch.
        /// </summary>
        private bool _isContinuousCrash;
        /// <summary>
        /// Records in Sleep that the user had hidden the taskbar behind its show-window button.
        /// Wakeup then skips the splash and re-hides the taskbar instead of showing it, and resets
        /// this flag afterwards.
        /// </summary>
        private bool _taskbarHiddenBeforeSleep;
        /// <summary>
        /// True only when neither ShowKeyboard nor DoNotShowTaskbar is set in LaunchDetails. For
        /// example, a launch with ShowKeyboard=true gives false, so no splash and no taskbar are
        /// shown at startup or wake.
        /// </summary>
        private bool ShowTaskbarOnStartupOrWake
        {
            get
            {
                return !LaunchDetails.ShowKeyboard && !LaunchDetails.DoNotShowTaskbar;
            }
        }

        public void Dispose()
        {
            // Only the managed branch does any work; Dispose(false) releases nothing.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Common exit path for session end, WM_CLOSE, server shutdown requests, Restart and a
        /// failed server registration in OnStartup.
        /// </summary>
        public void Shutdown()
        {
            Log.Info("Shutting down Gaze Selection...");
            if (_dockWindowHandler != null)
            {
                // The dock windows are closed before anything is disposed, so they are gone before
                // the model and kernel they display are released.
                _dockWindowHandler.Close();
            }
            RestoreDefaultCursor();
            // Show overlay to prevent user accidently clicking on something in the app while we shut down.
            ShowTaskbarOverlay(true);
            
            // Always return to default settings to avoid user getting stuck with wrong settings
            SettingsStore.Instance.StoreValue(GazeSelectionSettings.KeyboardDockside, KeyboardDockSide.None);
            // Together with the line above, this resets the keyboard dock side to None and
            // disables close-on-Enter. The next launch's Wakeup then does not reopen the keyboard
            // from a leftover setting.
            SettingsStore.Instance.StoreValue(GazeSelectionSettings.CloseKeyboardOnEnterClick, false);
            
            // Settings are written after the reset above and before Dispose, so the saved file
            // holds the reset values.
            SettingsStorageHandler.WriteSettingsToFile(SettingsStore.Instance);
            Dispose();
            // With ShutdownMode.OnExplicitShutdown set in OnStartup, this base call is what
            // actually ends the WPF application.
            base.Shutdown();
        }

        /// <summary>
        /// Puts the app into a dormant state without exiting. Each subscription removed here is
        /// added back in Wakeup, which keeps handlers from doubling across sleep and wake cycles.
        /// </summary>
        public void Sleep()
        {
            // Show overlay to prevent user accidently clicking on something in the app while we go to sleep.
            ShowTaskbarOverlay(true);
            if (_displayAreaProvider != null)
            {
                // Detached so a resolution or orientation change while asleep does not reset the
                // workflow through SetDefaultWorkflow.
                _displayAreaProvider.DisplayAreaChanged -= OnScreenResolutionOrOrientationChanged;
            }

            // Let modules know that we are going to sleep.

            if (ApplicationSleep != null)
            {
                // The event is raised before input is disabled and windows are closed, so handlers
                // still see the live state.
                ApplicationSleep(this, EventArgs.Empty);
            }
            if (_keyboardTypingController != null)
            {
                // Physical typing must not re-enable gaze coordinates or task selection while
                // asleep, so this handler is detached.
                _keyboardTypingController.KeyboardTypingChanged -= KeyboardTypingControllerOnKeyboardTypingChanged;
            }
            if (_kernel != null)
            {
                // Gaze input is stopped and the kernel is parked in its idle workflow, so no gaze
                // activation can happen while asleep.
                _kernel.CoordinateProvider.Disable();
                _kernel.TrySetWorkflow(_kernel.IdleWorkflowName);
                _kernel.LowLevelHooksWrapper.MouseMoved -= LowLevelMouseHookOnMouseMoved;
                // Hook notifications are switched off in the wrapper and the mouse-move handler is
                // detached, so mouse movement no longer restores the cursor while asleep.
                _kernel.LowLevelHooksWrapper.EnableHookNotifications(false);
            }
            // Any open gaze keyboard is closed through the model's close workflow before windows
            // are closed below.
            RunCloseKeyboardWorkflow();

            if (_model != null)
            {
                // Stopping task selection here is undone by StartTaskSelection in Wakeup.
                _model.StopTaskSelection();
            }

            // Close windows but make sure not to close the taskbar or secondary windows from the taskbar since they will not reopen since they're not created when we wake up again.

            var windowsTitlesToExclude = _dockWindowHandler.Windows().Select(window => window.Title).ToList();
            // The dock handler's windows (taskbar and its secondary windows) and the keyboard
            // window are excluded by title. Closing them would lose them for good, because Wakeup
            // does not recreate them.
            windowsTitlesToExclude.Add("GazeSelectionKeyboardWindow");
            // Windows with these titles are only hidden, not closed, so they can be shown again
            // after wake.
            var windowsTitlesToHide = new List<string>{"GazeSelectionOverlayWindow", "GazeSelectionSettingsWindow"};
            if (_dockedTaskbarWindow != null)
            {
                // Close all the other windows
                foreach (var window in Current.Windows.Cast<Window>().Where(w => !windowsTitlesToExclude.Any(title => title.Equals(w.Title))))
                {
                    // Every window whose title is not excluded above is either hidden (overlay and
                    // settings windows) or closed.
                    if (windowsTitlesToHide.Contains(window.Title))
                    {
                        window.Hide();
                    }
                    else
                    { 
                        window.Close();
                    }
                }

                var dockedTaskbarWindow = _dockedTaskbarWindow as DockedTaskbarWindow;
                if (dockedTaskbarWindow != null)
                {
                    // The flag is true only if the taskbar is already invisible and its
                    // show-window-on-hide option is on, which means the user hid it. A taskbar
                    // that is visible at sleep time gives false.
                    _taskbarHiddenBeforeSleep = !dockedTaskbarWindow.IsVisible && dockedTaskbarWindow.ShowTheShowWindowOnHide;
                }
                // Hides the taskbar; the false argument is passed to HideDockWindow unchanged
                // here, while Wakeup passes true when it re-hides the taskbar.
                _dockedTaskbarWindow.HideDockWindow(false);
            }

            if (_tecSuiteClient != null)
            {
                _tecSuiteClient.Sleep();
            }
            _isInSleep = true;
            // The cursor is restored last, after every window change, so the user is not left with
            // a transparent cursor while asleep.
            RestoreDefaultCursor();
        }

        /// <summary>
        /// Unsubscribes each handler before disposing its source so no event reaches a
        /// half-disposed App. Several fields are set to null so later null checks in Sleep,
        /// RunCloseKeyboardWorkflow and Dispose skip them.
        /// </summary>
        protected virtual void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                if (_gazeDataProvider != null)
                {
                    _gazeDataProvider.Dispose();
                }
                if (_tecSuiteClient != null)
                {
                    _tecSuiteClient.ClientShutdownRequested -= TecSuiteServerClosingHandler;
                    // Interaction is unblocked before disposal so the eye-tracking client's
                    // blocked state does not outlive this app.
                    _tecSuiteClient.UnblockInteraction();
                    _tecSuiteClient.Dispose();
                }
                if (_keyboardTypingController != null)
                {
                    _keyboardTypingController.KeyboardTypingChanged -= KeyboardTypingControllerOnKeyboardTypingChanged;
                    _keyboardTypingController.Dispose();
                }
                if (_model != null)
                {
                    _model.Dispose();
                    _model = null;
                }
                if (_dockedTaskbarWindow != null)
                {
                    _dockedTaskbarWindow.IsVisibleChanged -= DockedTaskbarVisibilityChangedHandler;
                }
                if (_kernel != null)
                {
                    _kernel.LowLevelHooksWrapper.MouseMoved -= LowLevelMouseHookOnMouseMoved;
                    _kernel.Dispose();
                    _kernel = null;
                }
                if (_displayAreaProvider != null)
                {
                    _displayAreaProvider.DisplayAreaChanged -= OnScreenResolutionOrOrientationChanged;
                    _displayAreaProvider.Dispose();
                    _displayAreaProvider = null;
                }
                if (_transparentCursor != null)
                {
                    // The default cursor is restored before disposal so the system cursor is not
                    // left transparent after exit.
                    _transparentCursor.RestoreDefaultCursor();
                    _transparentCursor.Dispose();
                }
                if (_secureDesktopWatcher != null)
                {
                    _secureDesktopWatcher.SecureDesktopStarted -= SecureDesktopStartedHandler;
                    _secureDesktopWatcher.Dispose();
                }
                if (_resourceManager != null)
                {
                    _resourceManager.Dispose();
                    _resourceManager = null;
                }
                if (InputArgumentsReaderToBeDisposed != null)
                {
                    InputArgumentsReaderToBeDisposed.Dispose();
                }
                if (_messageWindow != null)
                {
                    _messageWindow.MessageReceived -= OnMessage;
                    _messageWindow.Dispose();
                    _messageWindow = null;
                }
                // The MetroHelper singleton is disposed unconditionally, even if startup stopped
                // early.
                MetroHelper.Instance.Dispose();
            }
        }

        /// <summary>
        /// Builds components in dependency order. Settings are loaded first so the splash, hooks
        /// and kernel read stored values. The kernel comes before the model and taskbar because
        /// they take its providers and triggers. The eye-control registration check comes last,
        /// after all components exist.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Forces WPF software rendering for the whole process.
            RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
            // The application does not exit when windows close. It runs until Shutdown is called,
            // which Sleep relies on when it closes windows.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            Log.Configure("Gaze Selection");

            // We don't want random crashes that might be caused by typos in xaml to be reported as crashes, so log binding errors.
            BindingErrorTraceListener.SetTrace(Log.Warn);

            //Create message window that is used to listen for WM_CLOSE from installer.
            _messageWindow = new MessageWindow();
            // The message window receives native messages, and OnMessage shuts down on WM_CLOSE.
            _messageWindow.MessageReceived += OnMessage;

            // Handle app-wide unhandled exceptions
            DispatcherUnhandledException += UnhandledException;
            // Both handlers end in OnUnhandledException. The dispatcher one covers UI-thread
            // exceptions, and the AppDomain one covers exceptions on other threads.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            // Must run on the UI thread, which OnStartup does, so that the captured scheduler
            // targets the dispatcher.
            UserInterfaceScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            // The translated resources are those of the Common assembly this program is built with.
            var commonAssembly = typeof(SettingsStore).Assembly;
            _resourceManager = new LocalizedResourceManager();
            // Translations come from the assembly that defines SettingsStore.
            _resourceManager.SetSourceAssembly(commonAssembly);
            // Translated strings are merged into the application resources for the current culture
            // before any window is created.
            _resourceManager.ApplyResources(CultureInfo.CurrentCulture, Current.Resources);

            // Setup and read previous values from settings store
            var settingsStore = SettingsStore.Instance;
            // Stored values are loaded before the first GetValueOrDefault below, so the splash and
            // every component see the saved configuration.
            SettingsStorageHandler.SynchronizeSettingsFileWithSettingsStore(settingsStore);

            // We initialize the taskbar view model since the splash screen and the components listed below wants to check where the taskbar is placed and its width
            InitializeSplashbarViewModel();
            // The splash window is always created but only shown when ShowTaskbarOnStartupOrWake
            // is true. It is closed after startup succeeds.
            var splashWindow = CreateAndShowSplash();

            var useMouseTracking = settingsStore.GetValueOrDefault<bool>(GazeSelectionSettings.UseMouseTracking);

            // Both hooks take the UI dispatcher.
            var lowLevelMouseHook = new LowLevelMouseHook(Current.Dispatcher);

            var lowLevelKeyboardHook = new LowLevelKeyboardHook(Current.Dispatcher);

            // Timeout in milliseconds. The next two constructors derive their timeouts from it as
            // max(timeout - 100, 100). For example, 2000 gives 1900 and 150 gives 100, so the
            // derived value is never below 100 ms.
            var coordinateStarvationTriggerTimeout = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.CoordinateStarvationTriggerTimeout);

            var lowLevelHooksWrapper = new TecSuiteHooksWrapper(lowLevelMouseHook, lowLevelKeyboardHook,
                new MouseMovementController(lowLevelMouseHook, TimeSpan.FromMilliseconds(Math.Max(coordinateStarvationTriggerTimeout - 100, 100))), null);
            // The same hooks wrapper is shared by the client, gaze data provider, kernel and
            // starvation trigger.
            _tecSuiteClient = new TecSuiteClient(lowLevelHooksWrapper);
            _tecSuiteClient.ClientShutdownRequested += TecSuiteServerClosingHandler;

            // Give GazeDataProvider a smaller timeout than CoordinateStarvationTrigger in order for presence detection (which uses CoordinateStarvationTrigger) to emerge before GazeDataProvider changes to eye tracking fallback mode.
            _gazeDataProvider = new GazeDataProvider(Current.Dispatcher, _tecSuiteClient, lowLevelHooksWrapper, new EyePositionFilter(), Math.Max(coordinateStarvationTriggerTimeout - 100, 100));

            // With mouse tracking, a fixed-size plane is used and the eye-tracking calibration
            // plane is not needed. Otherwise the client's calibration plane provider supplies the
            // display plane.
            _displayPlaneProvider = useMouseTracking ? (IDisplayPlaneProvider)new DisplayPlaneProvider(470, 300) : _tecSuiteClient.CalibrationPlaneProvider;

            // The client is passed twice, and this App is passed as well.
            _kernel = new Kernel(Current.Dispatcher,
                InputArgumentsReaderToBeDisposed,
                _resourceManager,
                settingsStore,
                _gazeDataProvider,
                new InputMethodFactory(settingsStore),
                _displayPlaneProvider,
                lowLevelHooksWrapper,
                new PrimaryScreenProvider(),
                new ActivationFeedbackProvider(_gazeDataProvider),
                _tecSuiteClient,
                this,
                new Model.TaskbarVisibilityMonitor(),
                _tecSuiteClient);

            // The model needs the kernel, so it is built right after it.
            _model = new Model.TaskbarModel(_kernel, _tecSuiteClient, settingsStore);
            // Taken from the kernel, so the same provider instance drives both the kernel and the
            // resolution-change handler below.
            _displayAreaProvider = _kernel.DisplayAreaProvider;

            if (_displayAreaProvider != null)
            {
                _displayAreaProvider.DisplayAreaChanged += OnScreenResolutionOrOrientationChanged;
            }

            // Launching the taskbar needs the model, the kernel's coordinate provider, the display
            // area provider and the kernel's coordinate-starvation trigger.
            _dockWindowHandler = TaskbarLauncher.LaunchTaskbar(_model, _kernel.CoordinateProvider,_gazeDataProvider,
                                                               _displayAreaProvider,
                                                               new Model.TaskbarTopmostFeature(_tecSuiteClient),
                                                               _kernel.TriggerLocator.Locate(TriggerType.CoordinateStarvationTrigger), settingsStore);

            // Runs after the taskbar is launched and before the dock window is read from the
            // handler.
            _kernel.SetDefaultWorkflow();

            _dockedTaskbarWindow = _dockWindowHandler.Window;
            // This handler is what unblocks the eye-tracking client when the taskbar becomes
            // visible in the idle workflow.
            _dockedTaskbarWindow.IsVisibleChanged += DockedTaskbarVisibilityChangedHandler;
            if (ShowTaskbarOnStartupOrWake)
            {
                _dockedTaskbarWindow.ShowDockWindow();
            }

            // A second starvation trigger, separate from the one located for the taskbar. Its
            // timeout is the presence-detection setting converted from seconds to milliseconds
            // (for example, 5 s gives 5000 ms), and it is refreshed once per second.
            var coordinateStarvationTrigger = new CoordinateStarvationTrigger(_kernel.CoordinateProvider,
                lowLevelHooksWrapper,
                (int)TimeSpan.FromSeconds(settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.PresenceDetectionTimeoutInSeconds)).TotalMilliseconds,
                new DateTimeProvider(),
                new DispatcherTimerRefreshPump(TimeSpan.FromSeconds(1.0)));

            _coordinateStarvationWorkflowSwitcher = new Model.CoordinateStarvationWorkflowSwitcher(_model, _kernel.WorkflowChangeNotifier, coordinateStarvationTrigger);
            // Workflows with these names are exempt from the starvation switcher.
            _coordinateStarvationWorkflowSwitcher.ExemptWorkflowFromSwitcher(new [] 
            { 
                "SettingsWorkflow", 
                "GazeKeyboardWorkflow", 
                "LeftClickThenGazeKeyboardWorkflow", 
                "VisibleFunctionsOverlayWorkflow"
            });

            if (settingsStore.GetValueOrDefault<bool>(GazeSelectionSettings.EnableCalibrationKeyboardShortcut))
            {
                // F9 key-down starts calibration through the eye-tracking client, only when the
                // setting enables it.
                _kernel.LowLevelHooksWrapper.RegisterKeyEventHandler(Key.F9, KeyMessage.KeyDown, (sender, eventArgs) => { _tecSuiteClient.Calibrate(); });
            }

            if (settingsStore.GetValueOrDefault<bool>(GazeSelectionSettings.EnableDockSideSwitchingShortcut))
            {
                // F10 key-down toggles the taskbar between right and left docking.
                _kernel.LowLevelHooksWrapper.RegisterKeyEventHandler(Key.F10, KeyMessage.KeyDown, SwitchDockSideHandler);
            }

            if (settingsStore.GetValueOrDefault<bool>(GazeSelectionSettings.EnableVisibilityShortcut))
            {
                // F11 key-down toggles dock window visibility.
                _kernel.LowLevelHooksWrapper.RegisterKeyEventHandler(Key.F11, KeyMessage.KeyDown, ChangeVisibilityHandler);
            }

            // Any physical mouse movement restores the normal cursor, so a user moving the mouse
            // always sees a pointer.
            _kernel.LowLevelHooksWrapper.MouseMoved += LowLevelMouseHookOnMouseMoved;

            _transparentCursor = new TransparentCursor();

            _secureDesktopWatcher = new SecureDesktopWatcher();
            _secureDesktopWatcher.SecureDesktopStarted += SecureDesktopStartedHandler;

            if (!settingsStore.GetValueOrDefault<bool>(GazeSelectionSettings.DisablePhysicalKeyboardTypingController))
            {
                // The typing controller is created only when the setting does not disable it, so
                // _keyboardTypingController may stay null, and the other methods check for that.
                InitializeKeyboardTypingController();
            }

            // Debug option to avoid data being overwritten in mouse tracking.
            // When mouse tracking is enabled, start Gaze Selection without Eye Control Server running. 
            if (!_tecSuiteClient.TryInitialize() && !useMouseTracking)
            {
                // Registration is attempted last, once every component exists. Failure without
                // mouse tracking shows a message and shuts down; with mouse tracking, startup
                // continues without the server.
                MessageBox.Show("Could not register with Eye Control Server, application will now exit.");
                Shutdown();
                return;
            }

            // All startup finished, hide the splash
            splashWindow.Close();

            // Launch options decide the final state: open the keyboard (waking if needed), start
            // asleep with no taskbar, or keep the taskbar shown above.
            if (LaunchDetails.ShowKeyboard)
            {
                ShowKeyboard(LaunchDetails.KeyboardDockSide, LaunchDetails.CloseKeyboardOnEnterClick);
            }
            else if (LaunchDetails.DoNotShowTaskbar)
            {
                // Calling Sleep at the end of startup detaches the handlers attached above; Wakeup
                // later reattaches them.
                Sleep();
            }
        }

        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            // Settings are saved and components disposed before the session ends.
            Shutdown();
            base.OnSessionEnding(e);
        }

        /// <summary>
        /// Reverses Sleep. It shows a splash while the taskbar reappears, re-registers with the
        /// server, restarts task selection and gaze coordinates, reattaches the handlers Sleep
        /// removed, and then shows or re-hides the taskbar.
        /// </summary>
        public void Wakeup()
        {
            _isInSleep = false;

            // Used to display a temporary splash window while the gaze keyboard is still being initialized, to avoid a blank screen while waiting for the real GS taskbar IMG.
            Window splash = null;

            // The splash is shown only if the taskbar is not already visible and the user had not
            // hidden it before sleep. CreateAndShowSplash still shows it only when
            // ShowTaskbarOnStartupOrWake is true.
            if (_dockedTaskbarWindow == null || !_dockedTaskbarWindow.IsVisible)
            {
                if (!_taskbarHiddenBeforeSleep)
                {
                    // The view model is refreshed from current settings, since dock side or width
                    // may have changed since startup.
                    _splashBarViewModel.DockSide = SettingsStore.Instance.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide);
                    _splashBarViewModel.Width = SettingsStore.Instance.GetValueOrDefault<int>(GazeSelectionSettings.TaskbarWidth);
                    splash = CreateAndShowSplash();
                }
            }

            if (_tecSuiteClient != null)
            {
                // The result is ignored here, unlike in OnStartup.
                _tecSuiteClient.TryInitialize();
            }
            
            if (_model != null)
            {
                _model.StartTaskSelection();
            }
            
            if (_kernel!= null)
            {
                _kernel.CoordinateProvider.Enable();
                // These subscriptions mirror the ones removed in Sleep.
                _kernel.LowLevelHooksWrapper.MouseMoved += LowLevelMouseHookOnMouseMoved;
                _kernel.LowLevelHooksWrapper.EnableHookNotifications(true);
            }

            if (_keyboardTypingController != null)
            {
                _keyboardTypingController.KeyboardTypingChanged += KeyboardTypingControllerOnKeyboardTypingChanged;
            }

            if (_displayAreaProvider != null)
            {
                _displayAreaProvider.DisplayAreaChanged += OnScreenResolutionOrOrientationChanged;
            }

            // Show taskbar if not starting in a mode where taskbar should not be shown
            Action hideSplash = () =>
                                {
                                    if (splash != null)
                                    {
                                        splash.Close();
                                    }
                                };

            if (_dockedTaskbarWindow != null && ShowTaskbarOnStartupOrWake)
            {
                ShowTaskbarOverlay(false);
                // The handler is first set to an empty lambda so the variable is definitely
                // assigned before the real lambda below refers to itself to unsubscribe.
                EventHandler<VisibilityChangeEventArgs> handler = (s,e) => {};
                
                handler = (s, e) =>
                          {
                              // unhook event to prevent it from being hideSplash twice (hide might be called later when we hide the taskbar or when changing dockside)
                              _dockedTaskbarWindow.VisibilityChanged -= handler;
                              hideSplash();
                          };

                // The splash closes on the first visibility change of the dock window after it is
                // shown.
                _dockedTaskbarWindow.VisibilityChanged += handler;

                // If the user had not hidden the taskbar, it is shown and the keyboard is reopened
                // when a keyboard dock side other than None is stored.
                if (!_taskbarHiddenBeforeSleep)
                {
                    _dockedTaskbarWindow.ShowDockWindow();

                    var kbSide = SettingsStore.Instance.GetValueOrDefault<KeyboardDockSide>(GazeSelectionSettings.KeyboardDockside);
                    var closeKeyboardOnEnterClick = SettingsStore.Instance.GetValueOrDefault<bool>(GazeSelectionSettings.CloseKeyboardOnEnterClick);
                    if (kbSide != KeyboardDockSide.None)
                    {
                        ShowKeyboard(kbSide, closeKeyboardOnEnterClick);
                    }
                }
                else
                {
                    // If the taskbar should not show on wakeup, hide it again (just shown from sleeping mode, should not be visible now).
                    _dockedTaskbarWindow.HideDockWindow(true);
                    // Cleared so that the next wake shows the taskbar unless Sleep records a
                    // hidden taskbar again.
                    _taskbarHiddenBeforeSleep = false;
                }
            }
            else
            {
                // When the taskbar is not to be shown, nothing will raise VisibilityChanged, so
                // the splash is closed at once.
                hideSplash();
            }
        }

        /// <summary>
        /// Wakes the app first if needed, stores the keyboard settings, then runs the gaze keyboard
        /// workflow through the model. Wakeup may itself reopen the keyboard from the old stored
        /// settings before the new values are stored here.
        /// </summary>
        public void ShowKeyboard(KeyboardDockSide dockside, bool closeKeyboardOnEnterClick)
        {
            if (_isInSleep)
            {
                Wakeup();
            }

            // None is stored as Top, so the keyboard always gets a real dock side; any other side
            // is stored as given.
            SettingsStore.Instance.StoreValue(
                GazeSelectionSettings.KeyboardDockside,
                dockside != KeyboardDockSide.None ? dockside : KeyboardDockSide.Top);
            
            SettingsStore.Instance.StoreValue(GazeSelectionSettings.CloseKeyboardOnEnterClick, closeKeyboardOnEnterClick);

            _model.SetCurrentTask("GazeKeyboardWorkflow");
            _model.RunCurrentTask();

        }

        /// <summary>
        /// Does nothing while asleep, because the keyboard is already closed by Sleep.
        /// </summary>
        public void HideKeyboard()
        {
            if (_isInSleep)
            {
                return;
            }
            RunCloseKeyboardWorkflow();

            // If the taskbar is hidden, nothing would remain on screen after the keyboard closes,
            // so the app goes to sleep.
            if (!_dockedTaskbarWindow.IsVisible)
            {
                Sleep();
            }
        }

        /// <summary>
        /// Starts a new instance with the message, then shuts this one down. A relaunch failure is
        /// only logged, and shutdown still follows.
        /// </summary>
        public void Restart(string message)
        {
            try
            {
                // Restart Gaze Selection, then shutdown this instance.
                ReLaunchHelper.ReLaunch(message);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            // Shutdown is queued on the dispatcher rather than called directly, so it runs after
            // the current dispatcher operation completes.
            Dispatcher.BeginInvoke((Action)Shutdown);
        }

        internal void ForceCrash(bool continuous)
        {
            _isContinuousCrash = continuous;
            // The exception is thrown inside a dispatcher operation, so it reaches the dispatcher
            // unhandled-exception handler and the crash path in OnUnhandledException.
            Dispatcher.BeginInvoke((Action)(() => { throw new ForcedCrashException(); }));
        }

        /// <summary>
        /// Only has an effect when the dock window is a DockedTaskbarWindow; the repaint makes the
        /// overlay change visible immediately.
        /// </summary>
        private void ShowTaskbarOverlay(bool showOverlay)
        {
            var dockedTaskbarWindow = _dockedTaskbarWindow as DockedTaskbarWindow;
            if (dockedTaskbarWindow != null)
            {
                dockedTaskbarWindow.ShowOverlay = showOverlay;
                dockedTaskbarWindow.ForceRepaint();
            }
        }

        /// <summary>
        /// Must run after settings are loaded, since the splash mirrors the stored taskbar dock
        /// side and width.
        /// </summary>
        private void InitializeSplashbarViewModel()
        {
            var dockSide = SettingsStore.Instance.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide);
            var width = SettingsStore.Instance.GetValueOrDefault<int>(GazeSelectionSettings.TaskbarWidth);
            _splashBarViewModel = new SplashBarViewModel { Width = width, DockSide = dockSide };
        }

        private SplashWindow CreateAndShowSplash()
        {
            var splashWindow = new SplashWindow
                                   {
                                       DataContext = _splashBarViewModel
                                   };

            if (ShowTaskbarOnStartupOrWake)
            {
                splashWindow.Show();
            }
            
            return splashWindow;
        }

        private void InitializeKeyboardTypingController()
        {
            // The controller is given the kernel's switch keys plus left/right Shift, Ctrl and
            // right Alt.
            _keyboardTypingController = new KeyboardTypingController(Current.Dispatcher, _kernel.KeyboardSwitchKey,
                _kernel.KeyboardSwitchKeyEyeMobilePlusAndISeriesOne,
                _kernel.KeyboardSwitchKeyEyeMobilePlusAndISeriesTwo, Key.LeftShift,
                Key.LeftCtrl, Key.RightShift, Key.RightCtrl, Key.RightAlt);

            _keyboardTypingController.KeyboardTypingChanged += KeyboardTypingControllerOnKeyboardTypingChanged;
        }

        /// <summary>
        /// Typing on a physical keyboard suspends gaze input: coordinates are disabled, the kernel
        /// is idled and task selection stops. When typing ends, coordinates and task selection
        /// resume, but the workflow stays idle.
        /// </summary>
        private void KeyboardTypingControllerOnKeyboardTypingChanged(object sender, KeyboardTypingEventArgs e)
        {
            if (e.IsTyping)
            {
                _kernel.CoordinateProvider.Disable();
                _kernel.TrySetWorkflow(_kernel.IdleWorkflowName);
                _model.StopTaskSelection();
            }
            else
            {
                _kernel.CoordinateProvider.Enable();
                _model.StartTaskSelection();
            }
        }

        private void SwitchDockSideHandler(object sender, LowLevelKeyboardEventArgs eventArgs)
        {
            // Right becomes Left, and any other stored side becomes Right. For example, Left gives
            // Right, and Right gives Left.
            SettingsStore.Instance.StoreValue(GazeSelectionSettings.TaskbarDockSide, SettingsStore.Instance.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide) == TaskbarDockSide.Right ? TaskbarDockSide.Left : TaskbarDockSide.Right);
        }

        private void ChangeVisibilityHandler(object sender, LowLevelKeyboardEventArgs eventArgs)
        {
            _dockWindowHandler.ToggleVisibility();
        }

        private void LowLevelMouseHookOnMouseMoved(object sender, LowLevelMouseEventArgs lowLevelMouseEventArgs)
        {
            RestoreDefaultCursor();
        }

        private void RestoreDefaultCursor()
        {
            if( _transparentCursor != null )
            {
                _transparentCursor.RestoreDefaultCursor();
            }
        }

        private void RunCloseKeyboardWorkflow()
        {
            if (_model != null)
            {
                _model.SetCurrentTask("CloseGazeKeyboardWorkflow");
                _model.RunCurrentTask();
            }
        }

        /// <summary>
        /// Unblocks the client only when all three hold: the taskbar is visible, the client is
        /// Blocked, and the kernel's current workflow is the idle one.
        /// </summary>
        private void DockedTaskbarVisibilityChangedHandler(object sender, DependencyPropertyChangedEventArgs e)
        {
            // If the current workflow is the idle one, TecClient is still blocked and the taskbar is shown, unblock TecClient interaction
            if (_dockedTaskbarWindow.IsVisible &&
                _tecSuiteClient.EyeControlInteractionMode == EyeControlInteractionMode.Blocked &&
                _kernel.WorkflowChangeNotifier.CurrentWorkflowName.Equals(_kernel.IdleWorkflowName))
            {
                _tecSuiteClient.UnblockInteraction();
            }
        }

        private void OnScreenResolutionOrOrientationChanged(object sender, DisplayAreaChangedEventArgs screenResolutionOrOrientationChangedEventArgs)
        {
            // A resolution or orientation change resets the kernel to its default workflow.
            _kernel.SetDefaultWorkflow();
        }

        void UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            OnUnhandledException("Fatal unhandled exception in dispatcher", e.Exception);
        }

        void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The exception object is cast with as, so a thrown non-Exception object arrives here
            // as null.
            OnUnhandledException("Fatal unhandled exception in current application domain", e.ExceptionObject as Exception);
        }

        /// <summary>
        /// Releases input blocking and the cursor before logging, so the user is not left stuck. If
        /// the app is awake, it relaunches with a translated recovery message, plus the
        /// continuous-crash argument when ForceCrash asked for it. It always ends with exit code 1.
        /// </summary>
        void OnUnhandledException(string message, Exception ex)
        {
            if (_tecSuiteClient != null)
            {
                _tecSuiteClient.UnblockInteraction();
            }
            RestoreDefaultCursor();

            Log.Fatal(message, ex);

            if (!_isInSleep)
            {
                // Restart Gaze Selection.
                var translation = _resourceManager.GetTranslation("Crash_TryRecover");
                var arguments = _isContinuousCrash ? "-forcecontinuouscrash" : null;
                ReLaunchHelper.ReLaunch(translation, arguments);
            }
            // Called in both the sleeping and awake cases, so the process never continues after an
            // unhandled exception reaches this method.
            Environment.Exit(1);
        }

        private void SecureDesktopStartedHandler(object sender, EventArgs e)
        {
            RestoreDefaultCursor();
        }

        private void TecSuiteServerClosingHandler(object sender, ClientShutdownRequestedEventArgs e)
        {
            // The shutdown request may arrive off the UI thread. In that case the handler re-posts
            // itself to the dispatcher with the same arguments, so Shutdown always runs on the UI
            // thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<object, ClientShutdownRequestedEventArgs>(TecSuiteServerClosingHandler),
                                       sender,
                                       e);
                return;
            }
            Shutdown();
        }

        private void OnMessage(object sender, NativeMessageEventArgs e)
        {
            // Only WM_CLOSE is acted on; every other message is ignored.
            if (e.Message.Msg == (int)ZalreRia.SharedComponents.Win32.Messages.WindowsMessages.WM_CLOSE)
            {
                //Got a WM_CLOSE message, shutting down.
                Log.Info("Close message received, possibly from installer, shutting down Gaze Selection.");
                Shutdown();
            }
        }
    }
}
