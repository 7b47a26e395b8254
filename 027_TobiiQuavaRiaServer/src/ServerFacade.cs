/*
 * Connects the eye tracker, the interaction manager, user profiles and input devices into one
 * server-side surface for Windows control by gaze. Gaze samples flow from the eye tracker manager
 * into a "WindowsControl" filter set, and its coordinates are handled here. They are raised to
 * listeners, matched against interaction regions for stabilized focus, and fed to a fixation
 * detector. Blinks, switch presses and hotkeys are turned into Click events or tracker and mode
 * commands. Settings from the interaction manager and the current user profile are pushed into a
 * filter context shared with that filter set, as well as into the fixation detector and the region
 * stabilizer. The constructor subscribes to every source, Dispose unsubscribes, and most handlers
 * return early once disposed.
 */
using System.Threading;
using System.Windows;
using Tobii.QuavaRia.Client.Interaction;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.ServiceContracts;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Server.EyeTracking;
using Tobii.QuavaRia.Server.Input;
using Tobii.QuavaRia.Server.Interaction;
using Tobii.QuavaRia.Server.Interaction.Engines;
using Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking;
using Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters;
using Tobii.QuavaRia.Server.Keyboard;
using Tobii.QuavaRia.Server.Presentation;
using System;
using System.Windows.Threading;
using CoordinateEventArgs = Tobii.QuavaRia.Common.Data.CoordinateEventArgs;
using InteractionRegion = Tobii.QuavaRia.Server.Interaction.InteractionRegion;
using Tobii.QuavaRia.PlatformServices.Input;

namespace Tobii.QuavaRia.Server
{
    public class ServerFacade : IServerFacade, IDisposable
    {
        private readonly ITecServerContext _serverContext;
        private readonly ServerInteractionManager _interactionManager;
        private readonly IManageUserProfileCollection _userProfileManager;
        private readonly IEyeTrackerManager _eyeTrackerManager;
        private readonly IKeyboardManager _keyboardManager;
        private readonly IInputAggregator _inputAggregator;
        /// <summary>
        /// Assigned only by the longer constructor, which also takes the eye-tracking engine; the
        /// two presence events below forward to it.
        /// </summary>
        private readonly FilterGToGPresenceDetector _presenceDetector;
        /// <summary>
        /// Stays null when the six-argument constructor is used, which is why
        /// UpdateEyeTrackingEngineState and Dispose test it before use.
        /// </summary>
        private EyeTrackingInteractionEngine _eyeTrackingEngine;
        /// <summary>
        /// One context shared with the Windows control filter set, so settings applied to it here
        /// reach that filter.
        /// </summary>
        private EyeTrackingFilterContext _filterContext;
        private EyeTrackingFilterSet _windowsControlFilter;
        /// <summary>
        /// Turns the raw region under gaze into a steadier current region; its Slowness comes from
        /// the user's mouse emulation settings.
        /// </summary>
        private readonly RegionSelectionStabilizer _regionSelectionStabilizer = new RegionSelectionStabilizer();
        /// <summary>
        /// DwellTimeMillis is overwritten from the effective interaction settings each time they
        /// are applied, including once during construction.
        /// </summary>
        private readonly FixationDetector _fixationDetector = new FixationDetector(1200);
        /// <summary>
        /// Created lazily on first read of FeedbackWindow.
        /// </summary>
        private IFeedbackWindow _feedbackWindow;
        private bool _isCurrentlySelectingRegion;
        private bool _isRegionSelectionBlocked;
        private WindowsControlMode _currentWindowsControlMode = WindowsControlMode.MouseControl;
        private bool _isWindowsControlInteractionBlocked;
        /// <summary>
        /// Remembers that Windows control was on when a calibration started, so it can be turned
        /// back on when calibration ends.
        /// </summary>
        private bool _preCalibrationEnabled = false;
        /// <summary>
        /// Set by Dispose; event handlers check it so that late events do nothing.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Runs the six-argument constructor first, so all subscriptions and settings are in place
        /// before the engine is checked and its Blink event is attached.
        /// </summary>
        public ServerFacade(ITecServerContext serverContext, ServerInteractionManager interactionManager, IManageUserProfileCollection userProfileManager, IEyeTrackerManager eyeTrackerManager, IKeyboardManager keyboardManager, IInputAggregator inputAggregator, EyeTrackingInteractionEngine eyeTrackingEngine, FilterGToGPresenceDetector presenceDetector)
            : this(serverContext, interactionManager, userProfileManager, eyeTrackerManager, keyboardManager, inputAggregator)
        {
            if (eyeTrackingEngine == null)
            {
                throw new ArgumentNullException("eyeTrackingEngine");
            }

            _eyeTrackingEngine = eyeTrackingEngine;
            eyeTrackingEngine.Blink += EyeTrackingEngine_Blink;
            _presenceDetector = presenceDetector;
        }

        /// <summary>
        /// Every argument is required and null throws ArgumentNullException. The order of the steps
        /// below matters because later steps use objects built by earlier ones.
        /// </summary>
        public ServerFacade(ITecServerContext serverContext, ServerInteractionManager interactionManager, IManageUserProfileCollection userProfileManager, IEyeTrackerManager eyeTrackerManager, IKeyboardManager keyboardManager, IInputAggregator inputAggregator)
        {
            if (serverContext == null)
            {
                throw new ArgumentNullException("serverContext");
            }

            if (interactionManager == null)
            {
                throw new ArgumentNullException("interactionManager");
            }

            if (userProfileManager == null)
            {
                throw new ArgumentNullException("userProfileManager");
            }

            if (eyeTrackerManager == null)
            {
                throw new ArgumentNullException("eyeTrackerManager");
            }

            if (keyboardManager == null)
            {
                throw new ArgumentNullException("keyboardManager");
            }

            if (inputAggregator == null)
            {
                throw new ArgumentNullException("inputAggregator");
            }

            _serverContext = serverContext;
            _interactionManager = interactionManager;
            _userProfileManager = userProfileManager;
            _eyeTrackerManager = eyeTrackerManager;
            _keyboardManager = keyboardManager;
            _inputAggregator = inputAggregator;

            _serverContext.IsWindowsControlEnabledChanged += ServerContext_IsWindowsControlEnabledChanged;

            // The filter context must exist and hold interaction settings before the filter set is
            // built from it.
            _filterContext = new EyeTrackingFilterContext(_serverContext.ErrorReportingService);
            _filterContext.UpdateFromSettings(_interactionManager.EffectiveInteractionSettings);

            _interactionManager.EffectiveInteractionSettingsChanged += InteractionManager_EffectiveInteractionSettingsChanged;
            _interactionManager.InteractionModeChanged += InteractionManager_InteractionModeChanged;
            _interactionManager.CurrentInteractionMethodChanged += InteractionManager_CurrentInteractionMethodChanged;

            _userProfileManager.UserProfileChanged += UserProfileManager_UserProfileChanged;
            _userProfileManager.UserProfileSwitched += UserProfileManager_UserProfileSwitched;

            // The filter set is looked up by name and shares _filterContext, so later
            // UpdateFromSettings calls on the context also change how this filter behaves.
            _windowsControlFilter = EyeTrackingFilterSetFactory.Create("WindowsControl", _filterContext);
            _windowsControlFilter.Coordinate += WindowsControlFilter_Coordinate;

            // These run only after the filter set exists. UpdateWindowsControlSettings may change
            // CurrentWindowsControlMode, and that setter calls UpdateFilterState, which
            // dereferences _windowsControlFilter.
            UpdateInteractionSettings();
            UpdateWindowsControlSettings();

            ((IGazeDataProvider)_eyeTrackerManager).GazeDataReceived += _windowsControlFilter.OnNewGazeData;
            _eyeTrackerManager.CalibrationStateChanged += EyeTrackerManager_CalibrationStateChanged;

            // Switch button 1 maps to a left click and button 2 to a right click, but only when
            // the activation method is ExternalButton.
            _inputAggregator.Switch.AddClickHandler(SwitchButton.Button1, InputAggregator_LeftSwitch);
            _inputAggregator.Switch.AddClickHandler(SwitchButton.Button2, InputAggregator_RightSwitch);

            _disposed = false;
            // F2 has no modifiers, while F9, F10 and F11 need Shift+Control. Dispose removes each
            // with the same key and modifiers, so a key change here must be mirrored there.
            _inputAggregator.Keyboard.AddClickHandler(System.Windows.Forms.Keys.F2, false, MouseEmulationMenuHandler);
            _inputAggregator.Keyboard.AddClickHandler(System.Windows.Forms.Keys.F9, System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control, KeyboardCommandCalibrateHandler);
            _inputAggregator.Keyboard.AddClickHandler(System.Windows.Forms.Keys.F10, System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control, KeyboardCommandToggleTrackStatusHandler);
            _inputAggregator.Keyboard.AddClickHandler(System.Windows.Forms.Keys.F11, System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control, KeyboardCommandTogglePauseHandler);
            _inputAggregator.Keyboard.Enabled = true;

        }

        /// <summary>
        /// With disposing true this undoes every subscription made by the constructors and drops
        /// the engine and filter references. With false it only marks the instance disposed, and a
        /// second call does nothing beyond that.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_eyeTrackingEngine != null)
                    {
                        _eyeTrackingEngine.Blink -= EyeTrackingEngine_Blink;
                    }
                    _interactionManager.EffectiveInteractionSettingsChanged -= InteractionManager_EffectiveInteractionSettingsChanged;
                    _interactionManager.InteractionModeChanged -= InteractionManager_InteractionModeChanged;
                    _interactionManager.CurrentInteractionMethodChanged -= InteractionManager_CurrentInteractionMethodChanged;

                    _userProfileManager.UserProfileChanged -= UserProfileManager_UserProfileChanged;
                    _userProfileManager.UserProfileSwitched -= UserProfileManager_UserProfileSwitched;

                    _eyeTrackerManager.CalibrationStateChanged -= EyeTrackerManager_CalibrationStateChanged;

                    if (_windowsControlFilter != null)
                    {
                        ((IGazeDataProvider)_eyeTrackerManager).GazeDataReceived -= _windowsControlFilter.OnNewGazeData;
                        _windowsControlFilter.Coordinate -= WindowsControlFilter_Coordinate;
                    }

                    _inputAggregator.Switch.RemoveClickHandler(SwitchButton.Button1, InputAggregator_LeftSwitch);
                    _inputAggregator.Switch.RemoveClickHandler(SwitchButton.Button2, InputAggregator_RightSwitch);
                    _inputAggregator.Keyboard.RemoveClickHandler(System.Windows.Forms.Keys.F2, MouseEmulationMenuHandler);
                    _inputAggregator.Keyboard.RemoveClickHandler(System.Windows.Forms.Keys.F9, (int)(System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control), KeyboardCommandCalibrateHandler);
                    _inputAggregator.Keyboard.RemoveClickHandler(System.Windows.Forms.Keys.F10, (int)(System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control), KeyboardCommandToggleTrackStatusHandler);
                    _inputAggregator.Keyboard.RemoveClickHandler(System.Windows.Forms.Keys.F11, (int)(System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control), KeyboardCommandTogglePauseHandler);

                    _serverContext.IsWindowsControlEnabledChanged -= ServerContext_IsWindowsControlEnabledChanged;

                    _eyeTrackingEngine = null;
                    _filterContext = null;
                    _windowsControlFilter = null;

                }
            }
            _disposed = true;
        }

        /// <summary>
        /// Public entry point for the Dispose(bool) pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            _disposed = true;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The fixation in progress is discarded so that it does not carry across a change of
        /// interaction method; the filter is then re-evaluated against the new method.
        /// </summary>
        private void InteractionManager_CurrentInteractionMethodChanged(object sender, EventArgs e)
        {
            if (_disposed) return;

            _fixationDetector.Reset();
            UpdateFilterState();

        }

        /// <summary>
        /// Same as a method change: reset fixation tracking and re-evaluate whether the Windows
        /// control filter should run.
        /// </summary>
        private void InteractionManager_InteractionModeChanged(object sender, EventArgs e)
        {
            if (_disposed) return;

            _fixationDetector.Reset();
            UpdateFilterState();
        }

        private void UpdateFilterState()
        {
            if (_disposed) return;

            // The Windows control filter feeds gaze into mouse control. It does so only when
            // control is on, the mode is MouseControl, the interaction mode is not Manual, and gaze
            // drives interaction (InteractionArea, the method TecServer sets as Gaze). In every
            // other case the filter is switched off and no Coordinate events arrive.
            if (IsWindowsControlEnabled && CurrentWindowsControlMode == WindowsControlMode.MouseControl && 
                (CurrentInteractionMode != InteractionMode.Manual && CurrentInteractionMethod == InteractionMethod.InteractionArea))
            {
                _windowsControlFilter.IsEnabled = true;
            }
            else
            {
                _windowsControlFilter.IsEnabled = false;
            }

        }

        /// <summary>
        /// The engine tracks whenever the facade's own mouse-control path is not in charge. For
        /// example, enabled plus MouseControl plus not blocked gives false; the same state with the
        /// interaction blocked gives true, so the engine takes over while gaze rests on an
        /// inaccessible client.
        /// </summary>
        private void UpdateEyeTrackingEngineState()
        {
            if (_eyeTrackingEngine != null)
            {
                _eyeTrackingEngine.TrackingEnabled = !IsWindowsControlEnabled || (CurrentWindowsControlMode != WindowsControlMode.MouseControl) || _isWindowsControlInteractionBlocked;
            }
        }

        /// <summary>
        /// Effective interaction settings feed the filter context and the fixation dwell time.
        /// </summary>
        private void InteractionManager_EffectiveInteractionSettingsChanged(object sender, InteractionSettingsEventArgs e)
        {
            if (_disposed) return;

            UpdateInteractionSettings();
        }

        /// <summary>
        /// Switching to another profile can change the Windows control mode and the mouse emulation
        /// settings, so they are re-read.
        /// </summary>
        private void UserProfileManager_UserProfileSwitched(object sender, UserProfileSwitchedEventArgs e)
        {
            if (_disposed) return;

            UpdateWindowsControlSettings();
        }

        /// <summary>
        /// Edits to the current profile, such as the F2 menu toggle saved through
        /// UpdateCurrentUserWindowsControlSettings, are re-applied here.
        /// </summary>
        private void UserProfileManager_UserProfileChanged(object sender, UserProfileChangedEventArgs e)
        {
            if (_disposed) return;

            UpdateWindowsControlSettings();
        }

        private void UpdateInteractionSettings()
        {
            if (_disposed) return;

            InteractionSettings interactionSettings = GetEffectiveInteractionSettings();

            _filterContext.UpdateFromSettings(interactionSettings);
            // The dwell time is given to the fixation detector in milliseconds, so a one-second
            // dwell becomes 1000.0.
            _fixationDetector.DwellTimeMillis = interactionSettings.DwellTime.Value.TotalMilliseconds;
        }

        private void UpdateWindowsControlSettings()
        {
            if (_disposed) return;

            WindowsControlSettings windowsControlSettings = GetEffectiveWindowsControlSettings();

            // Goes through the property setter, which raises events and updates the filter and
            // engine only if the mode actually differs.
            CurrentWindowsControlMode = windowsControlSettings.WindowsControlMode;
            _filterContext.UpdateFromSettings(windowsControlSettings);
            // The stabilizer takes Slowness as an int, so the setting is cast.
            _regionSelectionStabilizer.Slowness = (int) windowsControlSettings.MouseEmulationSettings.Slowness;
        }

        public Dispatcher MainDispatcher { get { return _serverContext.MainDispatcher; } }

        public IErrorReportingService ErrorReportingService { get { return _serverContext.ErrorReportingService; } }

        public string CurrentUserProfileName
        {
            get { return _userProfileManager.CurrentUserProfileName; }
        }

        /// <summary>
        /// The value lives in the server context and is not copied here. Changes come back through
        /// ServerContext_IsWindowsControlEnabledChanged, whichever side set them.
        /// </summary>
        public bool IsWindowsControlEnabled
        {
            get
            {
                return _serverContext.IsWindowsControlEnabled;
            }
            set
            {
                _serverContext.IsWindowsControlEnabled = value;
            }
        }

        public event EventHandler IsWindowsControlEnabledChanged;

        /// <summary>
        /// Fixation state is reset first. The filter and engine are switched before local listeners
        /// are told, and subscribed clients are notified last with the new enabled state.
        /// </summary>
        private void ServerContext_IsWindowsControlEnabledChanged(object sender, EventArgs e)
        {
            if (_disposed) return;

            _fixationDetector.Reset();
            UpdateFilterState();
            UpdateEyeTrackingEngineState();
            EventHandler handler = IsWindowsControlEnabledChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            _interactionManager.FireSubscriptionEvent(EyeControlServiceEventId.EyeTrackingActivationEvent, IsWindowsControlEnabled);
        }

        /// <summary>
        /// A no-op when the value is unchanged. Listeners are notified before the filter and engine
        /// are updated, so their handlers still see the old filter state.
        /// </summary>
        public WindowsControlMode CurrentWindowsControlMode
        {
            get { return _currentWindowsControlMode; }
            set
            {
                if (_currentWindowsControlMode != value)
                {
                    _currentWindowsControlMode = value;
                    OnCurrentWindowsControlModeChanged();
                    UpdateFilterState();
                    UpdateEyeTrackingEngineState();
                }
            }
        }

        public event EventHandler CurrentWindowsControlModeChanged;

        private void OnCurrentWindowsControlModeChanged()
        {
            if (_disposed) return;

            EventHandler handler = CurrentWindowsControlModeChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Set from WindowsControlFilter_Coordinate: true while gaze is over a remote client
        /// without Windows control support, and false again once gaze returns to an accessible
        /// point.
        /// </summary>
        public bool IsWindowsControlInteractionBlocked
        {
            get { return _isWindowsControlInteractionBlocked; }
            set
            {
                if (_isWindowsControlInteractionBlocked != value)
                {
                    _isWindowsControlInteractionBlocked = value;
                    OnIsWindowsControlInteractionBlockedChanged();
                }
            }
        }

        public event EventHandler IsWindowsControlInteractionBlockedChanged;

        /// <summary>
        /// Any focused region is dropped while control is enabled, and the engine's tracking is
        /// recomputed, since it depends on this flag.
        /// </summary>
        private void OnIsWindowsControlInteractionBlockedChanged()
        {
            if (_disposed) return;

            if (IsWindowsControlEnabled)
            {
                ClearRegionSelection();
            }
            UpdateEyeTrackingEngineState();
            EventHandler handler = IsWindowsControlInteractionBlockedChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// While true, incoming coordinates only feed the fixation detector and no region is
        /// focused.
        /// </summary>
        public bool IsRegionSelectionBlocked
        {
            get { return _isRegionSelectionBlocked; }
            set
            {
                if (_isRegionSelectionBlocked != value)
                {
                    _isRegionSelectionBlocked = value;
                    OnIsRegionSelectionBlockedChanged();
                }
            }
        }

        public event EventHandler IsRegionSelectionBlockedChanged;

        private void OnIsRegionSelectionBlockedChanged()
        {
            if (_disposed) return;

            if (IsWindowsControlEnabled)
            {
                ClearRegionSelection();
            }
            EventHandler handler = IsRegionSelectionBlockedChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The stabilizer gets the raw region, which may be null, and decides what is current.
        /// Focus follows the stabilized region, so a brief glance at another region need not move
        /// focus immediately.
        /// </summary>
        private void SelectRegion(InteractionRegion region, ulong timestamp)
        {
            _regionSelectionStabilizer.Update(region, timestamp);

            InteractionRegion newRegion = _regionSelectionStabilizer.Current;

            _interactionManager.SetFocusedObject(newRegion, _eyeTrackingEngine);

            IsCurrentlySelectingRegion = newRegion != null;
        }


        /// <summary>
        /// The stabilizer is reset as well, so a region selected before the clear cannot resurface
        /// as Current.
        /// </summary>
        private void ClearRegionSelection()
        {
            _regionSelectionStabilizer.Reset();
            _interactionManager.SetFocusedObject(null, _eyeTrackingEngine);

            IsCurrentlySelectingRegion = false;
        }

        /// <summary>
        /// Raises IsCurrentlySelectingRegionChanged only on an actual change.
        /// </summary>
        public bool IsCurrentlySelectingRegion
        {
            get { return _isCurrentlySelectingRegion; }
            set
            {
                if (_isCurrentlySelectingRegion != value)
                {
                    _isCurrentlySelectingRegion = value;
                    OnIsCurrentlySelectingRegionChanged();
                }
            }
        }

        public event EventHandler IsCurrentlySelectingRegionChanged;

        public void OnIsCurrentlySelectingRegionChanged()
        {
            if (_disposed) return;

            EventHandler handler = IsCurrentlySelectingRegionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Windows control is suspended during calibration and restored afterwards. For example, if
        /// control is on when calibration starts, the flag becomes true and control goes off; when
        /// calibration ends, control is set back to true and the flag cleared. If control was off
        /// at the start, the flag stays false and control stays off.
        /// </summary>
        private void EyeTrackerManager_CalibrationStateChanged(object sender, CalibrationStateChangedEventArgs e)
        {
            if (_disposed) return;

            if (e.CalibrationOngoing)
            {
                if (IsWindowsControlEnabled)
                {
                    _preCalibrationEnabled = true;
                    IsWindowsControlEnabled = false;
                }
            }
            else if(!(e.CalibrationOngoing))
            {
                if (!IsWindowsControlEnabled)
                {
                    IsWindowsControlEnabled = _preCalibrationEnabled;
                    _preCalibrationEnabled = false;
                }
            }

            
        }

        /// <summary>
        /// Every coordinate is raised to WindowsControlCoordinate while control is enabled, even
        /// when it is then blocked. When region selection is blocked, only fixation detection runs.
        /// Otherwise an accessible point unblocks the interaction, goes to the interaction manager
        /// and updates region focus. An inaccessible point sets the blocked flag, which clears
        /// focus and lets the engine track.
        /// </summary>
        private void WindowsControlFilter_Coordinate(object sender, CoordinateEventArgs e)
        {
            if (_disposed) return;

            if (!IsWindowsControlEnabled)
            {
                return;
            }

            OnWindowsControlCoordinate(e);

            if (_isRegionSelectionBlocked)
            {
                _fixationDetector.Update(e.CoordinateItem.Point, e.CoordinateItem.Timestamp);
            }
            else
            {
                if (IsPointAccessibleToWindowsControl(e.CoordinateItem.Point))
                {
                    IsWindowsControlInteractionBlocked = false;

                    _interactionManager.Coordinate(e.CoordinateItem);
                    InteractionRegion region = _interactionManager.RegionFromPoint(e.CoordinateItem.Point);

                    SelectRegion(region, e.CoordinateItem.Timestamp);

                    // Fixations are tracked only where no interaction region lies under the gaze
                    // point.
                    if (region == null)
                    {
                        _fixationDetector.Update(e.CoordinateItem.Point, e.CoordinateItem.Timestamp);
                    }
                }
                else
                {
                    IsWindowsControlInteractionBlocked = true;
                }
            }

        }

        /// <summary>
        /// A point is accessible when no client is there, the client is local, or a remote client
        /// declares Windows control support; only a remote client without that support blocks it.
        /// </summary>
        private bool IsPointAccessibleToWindowsControl(Point screenPoint)
        {
            IClientApplication clientApp = _interactionManager.ClientApplicationFromPoint(screenPoint);

            return clientApp == null || !clientApp.IsRemote || clientApp.ClientSettings.SupportsWindowsControl;
        }

        /// <summary>
        /// A blink produces a left click only when the effective activation method is EyeBlink; a
        /// null method compares unequal and gives no click.
        /// </summary>
        private void EyeTrackingEngine_Blink(object sender, BlinkEventArgs e)
        {
            if (_disposed) return;

            ActivationMethod? activationMethod = _interactionManager.EffectiveInteractionSettings.ActivationMethod;

            if (activationMethod == ActivationMethod.EyeBlink)
            {
                OnClick(System.Windows.Input.MouseButton.Left);
            }
        }
        private void InputAggregator_LeftSwitch(object sender, InputDeviceEventArgs e)
        {
            if (_disposed) return;

            ActivationMethod? activationMethod = _interactionManager.EffectiveInteractionSettings.ActivationMethod;

            if (activationMethod == ActivationMethod.ExternalButton)
            {
                OnClick(System.Windows.Input.MouseButton.Left);

            }
        }
        /// <summary>
        /// Mirrors the left switch, but raises a right click.
        /// </summary>
        private void InputAggregator_RightSwitch(object sender, InputDeviceEventArgs e)
        {
            if (_disposed) return;

            ActivationMethod? activationMethod = _interactionManager.EffectiveInteractionSettings.ActivationMethod;

            if (activationMethod == ActivationMethod.ExternalButton)
            {
                OnClick(System.Windows.Input.MouseButton.Right);

            }
        }

        /// <summary>
        /// Acts only while control is enabled in MouseControl mode. It reads the current user's
        /// settings, flips HideMenu, then writes the settings back and saves the profile.
        /// </summary>
        private void MouseEmulationMenuHandler(object sender, InputDeviceEventArgs inputDeviceEventArgs)
        {
            WindowsControlSettings settings = GetUserWindowsControlSettings(CurrentUserProfileName);

            if (IsWindowsControlEnabled && CurrentWindowsControlMode == WindowsControlMode.MouseControl)
            {
                settings.MouseEmulationSettings.HideMenu = !(settings.MouseEmulationSettings.HideMenu);
                UpdateCurrentUserWindowsControlSettings(settings);
            }
        }

        /// <summary>
        /// Calibration starts on a thread-pool thread so the keyboard callback returns at once. The
        /// IsCalibrating check inside the work item prevents a second calibration from being
        /// started while one is running.
        /// </summary>
        private void KeyboardCommandCalibrateHandler(object sender, InputDeviceEventArgs inputDeviceEventArgs)
        {
            if (_disposed) return;

            ThreadPool.QueueUserWorkItem(o =>
            {
                if (!_eyeTrackerManager.IsCalibrating)
                {
                    _eyeTrackerManager.Calibrate(_eyeTrackerManager.CalibrationSettings);
                }
            });
            
        }

        private void KeyboardCommandToggleTrackStatusHandler(object sender, InputDeviceEventArgs inputDeviceEventArgs)
        {
            if (_disposed) return;

            if (_eyeTrackerManager.IsTrackStatusVisible)
            {
                _eyeTrackerManager.HideTrackStatus();
            }
            else
            {
                _eyeTrackerManager.ShowTrackStatus();
            }
        }

        /// <summary>
        /// Toggles only between Paused and Gaze; any other mode, such as Manual, is left as it is.
        /// </summary>
        private void KeyboardCommandTogglePauseHandler(object sender, InputDeviceEventArgs inputDeviceEventArgs)
        {
            if (_disposed) return;

            if (CurrentInteractionMode == InteractionMode.Paused)
            {
                CurrentInteractionMode = InteractionMode.Gaze;
            }
            else if (CurrentInteractionMode == InteractionMode.Gaze)
            {
                CurrentInteractionMode = InteractionMode.Paused;
            }

        }

        /// <summary>
        /// Raised through OnClick from blink and switch handlers, carrying the mouse button to
        /// press.
        /// </summary>
        public event EventHandler<ClickButtonEventArgs> Click;

        /// <summary>
        /// Forwarding accessors: subscribers attach directly to the fixation detector, and this
        /// class holds no handler list of its own.
        /// </summary>
        public event EventHandler<CoordinateEventArgs> FixationStart
        {
            add { _fixationDetector.FixationStarted += value; }
            remove { _fixationDetector.FixationStarted -= value; }
        }

        public event EventHandler<FixationEndEventArgs> FixationEnd
        {
            add { _fixationDetector.FixationEnded += value; }
            remove { _fixationDetector.FixationEnded -= value; }
        }

        public event EventHandler<CoordinateEventArgs> WindowsControlCoordinate;

        /// <summary>
        /// Presence events are forwarded to _presenceDetector.
        /// </summary>
        public event EventHandler<StableEyeTrackingChangedEventArgs> StableEyeTrackingChanged
        {
            add { _presenceDetector.HasStableEyeTrackingChanged += value; }
            remove { _presenceDetector.HasStableEyeTrackingChanged -= value; }
        }

        public event EventHandler<GazeOnScreenChangedEventArgs> GazeOnScreenChanged
        {
            add { _presenceDetector.HasGazeOnScreenChanged += value; }
            remove { _presenceDetector.HasGazeOnScreenChanged -= value; }
        }


        private void OnWindowsControlCoordinate(CoordinateEventArgs e)
        {
            if (_disposed) return;

            // The delegate is copied to a local so that an unsubscribe on another thread between
            // the null check and the call cannot leave it null.
            EventHandler<CoordinateEventArgs> handler = WindowsControlCoordinate;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// A new ClickButtonEventArgs is created per click and raised only if a handler is
        /// attached.
        /// </summary>
        private void OnClick(System.Windows.Input.MouseButton button)
        {
            if (_disposed) return;

            EventHandler<ClickButtonEventArgs> handler = Click;
            if (handler != null)
            {
                handler(this, new ClickButtonEventArgs(button));
            }
        }

        /// <summary>
        /// Returns the WindowsControlSettings object held by the named user's profile settings.
        /// </summary>
        public WindowsControlSettings GetUserWindowsControlSettings(string userName)
        {
            IManageUserProfile userProfile = _userProfileManager.GetUserProfile(userName);
            return userProfile.GetSettings().WindowsControlSettings;
        }

        public void UpdateCurrentUserWindowsControlSettings(WindowsControlSettings update)
        {
            UpdateUserWindowsControlSettings(CurrentUserProfileName, update);
            
        }

        /// <summary>
        /// The callback replaces the whole WindowsControlSettings of the named profile, and then
        /// the profile manager's settings are saved.
        /// </summary>
        public void UpdateUserWindowsControlSettings(string userName, WindowsControlSettings update)
        {
            if (_disposed) return;

            _userProfileManager.UpdateUserProfileSettings(userName, currentSettings =>
            {
                currentSettings.WindowsControlSettings = update;
                return currentSettings;
            });

            _userProfileManager.SaveSettings();
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public IFeedbackWindow FeedbackWindow
        {
            get { return _feedbackWindow ?? (_feedbackWindow = new MouseControlFeedbackWindow()); }
        }

        /// <summary>
        /// Gives zero for anything that is not an IInteractionRegion, including null, and for a
        /// region without its own dwell time; a region with a dwell time returns it unchanged.
        /// </summary>
        public TimeSpan GetDwellTimeForRegion(object obj)
        {
            IInteractionRegion region = obj as IInteractionRegion;

            if (region == null)
            {
                return TimeSpan.Zero;
            }

            return region.DwellTime ?? TimeSpan.Zero;
        }


        #region Edit user profile

        /// <summary>
        /// Forwards to the interaction manager's event, which this class also handles in
        /// UpdateInteractionSettings.
        /// </summary>
        public event EventHandler<InteractionSettingsEventArgs> EffectiveInteractionSettingsChanged
        {
            add { _interactionManager.EffectiveInteractionSettingsChanged += value; }
            remove { _interactionManager.EffectiveInteractionSettingsChanged -= value; }
        }

        public InteractionSettings GetEffectiveInteractionSettings()
        {
            return _interactionManager.EffectiveInteractionSettings;
        }


        /// <summary>
        /// Always reads from the profile that is current at call time, not from a cached copy.
        /// </summary>
        public WindowsControlSettings GetEffectiveWindowsControlSettings()
        {
            return _userProfileManager.GetCurrentUserProfile().GetSettings().WindowsControlSettings;
        }


        public event EventHandler<UserProfileSwitchedEventArgs> UserProfileSwitched
        {
            add { _userProfileManager.UserProfileSwitched += value; }
            remove { _userProfileManager.UserProfileSwitched -= value; }
        }

        public event EventHandler<UserProfileChangedEventArgs> UserProfileChanged
        {
            add { _userProfileManager.UserProfileChanged += value; }
            remove { _userProfileManager.UserProfileChanged -= value; }
        }

        #endregion

        #region User profile

        public event EventHandler CurrentInteractionModeChanged
        {
            add { _interactionManager.InteractionModeChanged += value; }
            remove { _interactionManager.InteractionModeChanged -= value; }
        }

        /// <summary>
        /// Reads and writes the interaction manager's mode; the pause hotkey uses it to switch
        /// between Paused and Gaze.
        /// </summary>
        public InteractionMode CurrentInteractionMode
        {
            get { return _interactionManager.InteractionMode; }
            set { _interactionManager.InteractionMode = value; }
        }

        public event EventHandler CurrentInteractionMethodChanged
        {
            add { _interactionManager.CurrentInteractionMethodChanged += value; }
            remove { _interactionManager.CurrentInteractionMethodChanged -= value; }
        }

        public InteractionMethod CurrentInteractionMethod
        {
            get { return _interactionManager.CurrentInteractionMethod; }
            set { _interactionManager.CurrentInteractionMethod = value; }
        }

        #endregion

        #region Keyboard Management

        /// <summary>
        /// Keyboard show and hide requests come straight from the keyboard manager.
        /// </summary>
        public event EventHandler<ShowKeyboardRequestedArgs> ShowKeyboard
        {
            add { _keyboardManager.ShowKeyboardRequested += value; }
            remove { _keyboardManager.ShowKeyboardRequested -= value; }
        }

        public event EventHandler HideKeyboard
        {
            add { _keyboardManager.HideKeyboardRequested += value; }
            remove { _keyboardManager.HideKeyboardRequested -= value; }
        }

        #endregion
    }
}
