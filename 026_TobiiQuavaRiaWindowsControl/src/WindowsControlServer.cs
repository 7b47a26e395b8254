/*
 * Drives gaze-based mouse emulation by wiring the server facade to a state machine, the active
 * control mode, a scroll manager, a control bar view model and two menus. The constructor reads
 * effective settings, builds these parts, subscribes to server, state-machine and scroll events,
 * and then runs one initial sync. Gaze coordinates, clicks and fixations are passed straight to
 * the current control mode. Every state change goes through three recompute methods: control bar
 * visibility, off-screen region enabled, and scroll manager enabled. Each one derives its result
 * from current state, not from the event that fired. Dispose saves the control bar dock rect first
 * and then unsubscribes everything.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.PlatformServices.Win32;
using Tobii.QuavaRia.WindowsControl.Magnifier;
using Tobii.QuavaRia.WindowsControl.PresentationLogic;
using Tobii.QuavaRia.WindowsControl.Scroll;

namespace Tobii.QuavaRia.WindowsControl
{
    /// <summary>
    /// WindowsControlServer is responsible for keeping track of the main components
    /// of the WindowsControl UI. Main responsibilities are actual handling of mouse control,
    /// creation of the menu and upholding some state machine functionality.
    /// </summary>
    public class WindowsControlServer : IDisposable
    {
        private readonly IServerFacade _server;
        private readonly IErrorReportingService _errorReportingService;
        private readonly WindowsControlStateMachine _stateMachine;
        private readonly ControlbarViewModel _controlbarViewModel;
        private readonly ScrollManager _scrollManager;
        private readonly Presentation.Controlbar _controlMenu;
        private readonly Presentation.OffScreenControlMenu _offScreenMenu;

        /// <summary>
        /// Both settings objects are replaced whole on each reload rather than changed in place.
        /// The visibility and scroll recompute methods read _windowsControlSettings every time they
        /// run.
        /// </summary>
        private InteractionSettings _interactionSettings;
        private WindowsControlSettings _windowsControlSettings;

        /// <summary>
        /// Receives every forwarded gaze event. Dispose sets it to null, so the forwarding handlers
        /// check for null and drop any events that arrive after disposal.
        /// </summary>
        private IWindowsControlMode _windowsControlMode;
        /// <summary>
        /// Name of the profile whose settings are loaded. Only ReloadWindowsControlSettings updates
        /// it, so during a profile switch it still holds the previous profile until the reload
        /// runs.
        /// </summary>
        private string _currentUserProfileName;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsControlServer"/> class. Construction the
        /// Windows Control server also causes the menu to be instantiated.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// if <paramref name="serverFacade"/> is <see langword="null"/>,
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// if <paramref name="errorReportingService"/> is <see langword="null"/>,
        /// </exception>
        public WindowsControlServer(IServerFacade serverFacade, IErrorReportingService errorReportingService)
        {
            if (serverFacade == null)
            {
                throw new ArgumentNullException("serverFacade");
            }

            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }

            _server = serverFacade;
            _errorReportingService = errorReportingService;

            // Settings are read before the mode is built because MouseControl takes both settings
            // objects as constructor arguments.
            _interactionSettings = _server.GetEffectiveInteractionSettings();
            _windowsControlSettings = _server.GetEffectiveWindowsControlSettings();

            // The state machine is created first because the control mode and the control bar view
            // model both take it as a dependency.
            _stateMachine = new WindowsControlStateMachine(_server);
            _stateMachine.IsMouseControlEnabledChanged += StateMachineIsMouseControlEnabledChanged;
            _stateMachine.CurrentInteractionModeChanged += StateMachine_CurrentInteractionModeChanged;
            _stateMachine.CurrentInteractionMethodChanged += StateMachine_CurrentInteractionMethodChanged;
            _stateMachine.OngoingOperationChanged += StateMachine_OngoingOperationChanged;

            var mouseCursor = new MouseCursor(_server.ErrorReportingService, _server);
            _windowsControlMode = new MouseControl(_stateMachine, _server.FeedbackWindow, _server.MainDispatcher,
                _server.ErrorReportingService, mouseCursor, _windowsControlSettings, _interactionSettings,
                new MagnifierModel());

            _scrollManager = new ScrollManager(_server.ErrorReportingService);
            _scrollManager.IsScrollingChanged += ScrollManager_IsScrollingChanged;
            _scrollManager.IsToolBarVisibleChanged += ScrollManager_IsToolBarVisibleChanged;

            _server.GazeOnScreenChanged += ServerOnGazeOnScreenChanged;

            _controlbarViewModel = new ControlbarViewModel(_stateMachine, _server);
            // The view model gets the same coordinate stream as the control mode. It is subscribed
            // here, and Server_Coordinate is subscribed further down.
            _server.WindowsControlCoordinate += _controlbarViewModel.Coordinate;

            _offScreenMenu = new Presentation.OffScreenControlMenu(_controlbarViewModel);
            _controlMenu = new Presentation.Controlbar(_controlbarViewModel);

            _server.IsWindowsControlInteractionBlockedChanged += Server_IsWindowsControlInteractionBlockedChanged;
            _server.WindowsControlCoordinate += Server_Coordinate;
            _server.Click += Server_Click;
            _server.FixationStart += Server_FixationStart;
            _server.FixationEnd += Server_FixationEnd;
            _server.EffectiveInteractionSettingsChanged += Server_EffectiveInteractionSettingsChanged;
            _server.UserProfileSwitched += Server_UserProfileSwitched;
            _server.UserProfileChanged += Server_UserProfileChanged;

            // Initial sync. UpdateInteractionSettings may defer itself through the dispatcher if
            // construction runs off the UI thread. ReloadWindowsControlSettings records the
            // current profile name and recomputes the scroll and visibility state.
            UpdateInteractionSettings();
            ReloadWindowsControlSettings();
            // Placed after the reload so the control bar is positioned from the freshly re-read
            // settings.
            _controlMenu.UpdateFromSettings(_windowsControlSettings);
        }

        /// <summary>
        /// Nothing runs unless disposing is true. The dock rect is saved while the control bar
        /// still exists. The mode is disposed and set to null so the forwarding handlers ignore any
        /// late events.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _controlMenu.SaveDockRect();
                _controlMenu.Close();
                _offScreenMenu.Close();

                _server.IsWindowsControlInteractionBlockedChanged -= Server_IsWindowsControlInteractionBlockedChanged;
                _server.WindowsControlCoordinate -= Server_Coordinate;
                _server.Click -= Server_Click;
                _server.FixationStart -= Server_FixationStart;
                _server.FixationEnd -= Server_FixationEnd;
                _server.EffectiveInteractionSettingsChanged -= Server_EffectiveInteractionSettingsChanged;
                _server.UserProfileSwitched -= Server_UserProfileSwitched;
                _server.UserProfileChanged -= Server_UserProfileChanged;
                _server.GazeOnScreenChanged -= ServerOnGazeOnScreenChanged;

                _stateMachine.IsMouseControlEnabledChanged -= StateMachineIsMouseControlEnabledChanged;
                _stateMachine.CurrentInteractionModeChanged -= StateMachine_CurrentInteractionModeChanged;
                _stateMachine.CurrentInteractionMethodChanged -= StateMachine_CurrentInteractionMethodChanged;
                _stateMachine.OngoingOperationChanged -= StateMachine_OngoingOperationChanged;

                if (_windowsControlMode != null)
                {
                    _windowsControlMode.Dispose();
                    _windowsControlMode = null;
                }

                _scrollManager.IsScrollingChanged -= ScrollManager_IsScrollingChanged;
                _scrollManager.IsToolBarVisibleChanged -= ScrollManager_IsToolBarVisibleChanged;
                _scrollManager.Dispose();

                // The view model's coordinate handler is removed before the view model is
                // disposed, so the server never calls into a disposed object.
                _server.WindowsControlCoordinate -= _controlbarViewModel.Coordinate;
                _controlbarViewModel.Dispose();

                if (_stateMachine != null)
                {
                    _stateMachine.Dispose();
                }

                _errorReportingService.LogDebug("WindowsControlServer has been disposed.");
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void ServerOnGazeOnScreenChanged(object sender, GazeOnScreenChangedEventArgs args)
        {
            // If the screen does not have the gaze on it - the results are
            // Unpredictable. This security implementation prevents doing unexpected
            // behaviors when gaze is outside of the screens.
            if (!args.HasGazeOnScreen && _scrollManager != null && _scrollManager.IsScrolling)
            {
                // Scrolling is only stopped here. Gaze returning to the screen does not restart
                // it.
                _scrollManager.StopScrolling();
            }
        }

        /// <summary>
        /// The four forwarding handlers below each pass the event on to the current mode unchanged.
        /// They do nothing once Dispose has cleared the mode.
        /// </summary>
        private void Server_FixationEnd(object sender, FixationEndEventArgs e)
        {
            if (_windowsControlMode != null)
            {
                _windowsControlMode.OnFixationEnded(sender, e);
            }
        }

        private void Server_FixationStart(object sender, CoordinateEventArgs e)
        {
            if (_windowsControlMode != null)
            {
                _windowsControlMode.OnFixationStarted(sender, e);
            }
        }

        private void Server_Click(object sender, ClickButtonEventArgs e)
        {
            if (_windowsControlMode != null)
            {
                _windowsControlMode.OnClick(sender, e);
            }
        }

        private void Server_Coordinate(object sender, CoordinateEventArgs e)
        {
            if (_windowsControlMode != null)
            {
                _windowsControlMode.OnCoordinateChanged(sender, e);
            }
        }

        /// <summary>
        /// UpdateScrollManagerEnabledState reads the blocked flag through this property.
        /// </summary>
        private IServerFacade ServerFacade
        {
            get { return _server; }
        }

        /// <summary>
        /// Mirrors the scroll state into OngoingOperation. It clears the operation only if it is
        /// still Scrolling, so stopping a scroll never overwrites a different operation that
        /// replaced it, such as MovingTheWindowsControlMenu. Setting OngoingOperation raises
        /// OngoingOperationChanged, which reruns the scroll-enabled and visibility checks before
        /// the two calls below.
        /// </summary>
        private void ScrollManager_IsScrollingChanged(object sender, EventArgs e)
        {
            if (_scrollManager.IsScrolling)
            {
                _stateMachine.OngoingOperation = WindowsControlOperations.Scrolling;
            }
            else if (_stateMachine.OngoingOperation == WindowsControlOperations.Scrolling)
            {
                _stateMachine.OngoingOperation = WindowsControlOperations.None;
            }

            UpdateControlBarVisibility();
            UpdateOffScreenRegionEnabledState();
        }

        private void ScrollManager_IsToolBarVisibleChanged(object sender, EventArgs e)
        {
            UpdateControlBarVisibility();
        }

        private void Server_EffectiveInteractionSettingsChanged(object sender, InteractionSettingsEventArgs e)
        {
            UpdateInteractionSettings();
        }

        /// <summary>
        /// Must run on the WPF application dispatcher. From another thread it queues itself and
        /// returns at once, so the new settings are applied later, not by the time the call
        /// returns. It re-reads the effective settings from the server instead of using event
        /// arguments.
        /// </summary>
        internal void UpdateInteractionSettings()
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(UpdateInteractionSettings));
                return;
            }

            _interactionSettings = _server.GetEffectiveInteractionSettings();
            _windowsControlMode.UpdateInteractionSettings(_interactionSettings);
        }

        /// <summary>
        /// Turning mouse control on or off affects all three derived states, so all three are
        /// recomputed.
        /// </summary>
        private void StateMachineIsMouseControlEnabledChanged(object sender, EventArgs args)
        {
            UpdateControlBarVisibility();
            UpdateOffScreenRegionEnabledState();
            UpdateScrollManagerEnabledState();
        }

        /// <summary>
        /// Here blocking only affects whether scrolling is allowed. The state machine separately
        /// resets the ongoing operation when interaction becomes blocked.
        /// </summary>
        private void Server_IsWindowsControlInteractionBlockedChanged(object sender, EventArgs e)
        {
            UpdateScrollManagerEnabledState();
        }

        /// <summary>
        /// Calls from other threads are queued again on the server's main dispatcher at Normal
        /// priority with the same sender and arguments, and the method returns.
        /// </summary>
        private void StateMachine_CurrentInteractionModeChanged(object sender, EventArgs e)
        {
            if (!_server.MainDispatcher.CheckAccess())
            {
                _server.MainDispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new EventHandler(StateMachine_CurrentInteractionModeChanged), sender, e);
                return;
            }

            UpdateOffScreenRegionEnabledState();
            UpdateScrollManagerEnabledState();
        }

        private void StateMachine_CurrentInteractionMethodChanged(object sender, EventArgs e)
        {
            if (!_server.MainDispatcher.CheckAccess())
            {
                _server.MainDispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new EventHandler(StateMachine_CurrentInteractionMethodChanged), sender, e);
                return;
            }

            UpdateScrollManagerEnabledState();
        }

        /// <summary>
        /// Not marshalled to a dispatcher, so it runs on whichever thread set OngoingOperation.
        /// </summary>
        private void StateMachine_OngoingOperationChanged(object sender, EventArgs e)
        {
            UpdateScrollManagerEnabledState();
            UpdateControlBarVisibility();
        }

        private void Server_UserProfileChanged(object sender, UserProfileChangedEventArgs e)
        {
            // Only changes to the WindowsControl part of a profile trigger a reload; other change
            // types are ignored.
            if (e.ChangeType == UserProfileChangeType.WindowsControl)
            {
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action<object, UserProfileChangedEventArgs>(Server_UserProfileChanged),
                        sender, e);
                    return;
                }

                ReloadWindowsControlSettings();
            }
        }

        /// <summary>
        /// The order matters. _currentUserProfileName still names the previous profile, so the dock
        /// rect is saved into that profile's settings first. Only then does the reload switch the
        /// name and settings, and the control bar is restored from the new profile. In reverse
        /// order, the old bar position would be written into the new profile.
        /// </summary>
        private void Server_UserProfileSwitched(object sender, UserProfileSwitchedEventArgs e)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action<object, UserProfileSwitchedEventArgs>(Server_UserProfileSwitched),
                    sender, e);
                return;
            }

            var previousUserProfileName = _currentUserProfileName;
            var previousUserSettings = _server.GetUserWindowsControlSettings(previousUserProfileName);
            _controlMenu.SaveDockRectForUser(previousUserProfileName, previousUserSettings);

            ReloadWindowsControlSettings();
            _controlMenu.UpdateFromSettings(_windowsControlSettings);
        }

        /// <summary>
        /// Rules, checked in order: mouse control off hides the bar. The HideMenu setting hides it
        /// and also disables scrolling, unless the user is moving the menu. Otherwise the bar is
        /// hidden if it overlaps a visible scroll toolbar, or overlaps the scroll area during a
        /// scroll; in every other case it is shown. The rectangle checks run on the calling thread,
        /// while Hide and Show are queued on the main dispatcher. Queue failures are logged and not
        /// rethrown.
        /// </summary>
        private void UpdateControlBarVisibility()
        {
            if (_scrollManager == null || _controlMenu == null)
            {
                return;
            }

            if (!_stateMachine.IsMouseControlEnabled)
            {
                try
                {
                    _server.MainDispatcher.BeginInvoke(new Action(_controlMenu.Hide));
                }
                catch (InvalidOperationException e)
                {
                    _errorReportingService.LogWarn("Could not hide control menu", e);
                }
            }
            else if (_windowsControlSettings.MouseEmulationSettings.HideMenu &&
                     _stateMachine.OngoingOperation != WindowsControlOperations.MovingTheWindowsControlMenu)
            {
                try
                {
                    _server.MainDispatcher.BeginInvoke(new Action(_controlMenu.Hide));
                    // Queued rather than called directly. In ReloadWindowsControlSettings,
                    // UpdateScrollManagerEnabledState has already called Enable synchronously, so
                    // this queued Enable(false) runs after it and wins while HideMenu applies.
                    _server.MainDispatcher.BeginInvoke(new Action(() => _scrollManager.Enable(false)));
                }
                catch (InvalidOperationException e)
                {
                    _errorReportingService.LogWarn("Could not hide mouse emulation menus", e);
                }
            }
            else
            {
                if (_scrollManager.IsToolBarVisible && _controlMenu.ActualRect().IntersectsWith(_scrollManager.ScrollToolBarBounds))
                {
                    try { _server.MainDispatcher.BeginInvoke(new Action(_controlMenu.Hide)); }
                    catch (InvalidOperationException e) { _errorReportingService.LogWarn("Could not hide control menu", e); }
                    return;
                }

                // Example: during a scroll where the bar rect overlaps ScrollArea, the bar is
                // hidden. When scrolling stops, ScrollManager_IsScrollingChanged runs this method
                // again, and the bar is shown.
                if (_scrollManager.IsScrolling && _controlMenu.ActualRect().IntersectsWith(_scrollManager.ScrollArea))
                {
                    try { _server.MainDispatcher.BeginInvoke(new Action(_controlMenu.Hide)); }
                    catch (InvalidOperationException e) { _errorReportingService.LogWarn("Could not hide control menu", e); }
                    return;
                }

                if (_stateMachine.IsMouseControlEnabled)
                {
                    try
                    {
                        _server.MainDispatcher.BeginInvoke(new Action(_controlMenu.Show));
                    }
                    catch (InvalidOperationException e)
                    {
                        _errorReportingService.LogWarn("Could not display control menu", e);
                    }
                }
            }
        }

        /// <summary>
        /// The region is enabled only when mouse control is on, the interaction mode is not
        /// Keyboard, and no scroll is in progress.
        /// </summary>
        private void UpdateOffScreenRegionEnabledState()
        {
            var enable = true;

            if (!_stateMachine.IsMouseControlEnabled || _stateMachine.CurrentInteractionMode == InteractionMode.Keyboard)
            {
                enable = false;
            }

            if (_scrollManager.IsScrolling)
            {
                enable = false;
            }

            _controlbarViewModel.IsOffScreenRegionEnabled = enable;
        }

        /// <summary>
        /// Scrolling is enabled only if every condition holds. Settings do not disable it, and null
        /// settings count as allowed. Mouse control must be on and interaction not blocked. The
        /// mode must not be Paused, and the method must be Dwell. The ongoing operation must be
        /// None or Scrolling; Scrolling itself is allowed so the manager stays enabled during its
        /// own scroll. Example: MovingTheWindowsControlMenu disables scrolling, and returning to
        /// None enables it again.
        /// </summary>
        private void UpdateScrollManagerEnabledState()
        {
            var enable = true;

            if (_windowsControlSettings != null && _windowsControlSettings.DisableScrolling)
            {
                enable = false;
            }

            if (!_stateMachine.IsMouseControlEnabled || ServerFacade.IsWindowsControlInteractionBlocked)
            {
                enable = false;
            }

            if (_stateMachine.CurrentInteractionMode == InteractionMode.Paused ||
                _stateMachine.CurrentInteractionMethod != InteractionMethod.Dwell)
            {
                enable = false;
            }

            if ((_stateMachine.OngoingOperation != WindowsControlOperations.None) &&
                (_stateMachine.OngoingOperation != WindowsControlOperations.Scrolling))
            {
                enable = false;
            }

            _scrollManager.Enable(enable);
        }

        private void ReloadWindowsControlSettings()
        {
            // The profile name is captured together with its settings, so a later profile switch
            // saves the dock rect into the correct profile.
            _currentUserProfileName = _server.CurrentUserProfileName;
            _windowsControlSettings = _server.GetEffectiveWindowsControlSettings();

            if (_windowsControlSettings != null && _windowsControlMode != null)
            {
                _windowsControlMode.UpdateWindowsControlSettings(_windowsControlSettings);
            }

            // The scroll state is computed before visibility because the visibility pass may queue
            // Enable(false), which has to override it.
            UpdateScrollManagerEnabledState();
            UpdateControlBarVisibility();
        }
    }
}
