/*
 * Turns a stream of gaze coordinates, fixation start and end events and external click signals
 * into cursor moves and mouse button actions, and keeps a magnifier and a dwell feedback window in
 * step with them. MouseControl reads the shared WindowsControlStateMachine for every decision, and
 * it writes OngoingOperation back to it when a drag, a menu move or a magnification starts or
 * ends. Each change event from the state machine recalculates the cursor image and the magnifier's
 * visibility, and many of them also cancel a running dwell. A fixation that starts shows dwell
 * feedback, and a completed fixation moves the cursor and calls Activate. Activate runs on the
 * dispatcher thread and either clicks, starts or ends a drag, ends a menu move, or zooms in and
 * later clicks through the magnifier.
 */
namespace Tobii.QuavaRia.WindowsControl
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Tobii.QuavaRia.Common;
    using Tobii.QuavaRia.Common.Data;
    using Tobii.QuavaRia.Common.Settings;
    using Tobii.QuavaRia.PlatformServices.Win32;
    using Tobii.QuavaRia.WindowsControl.Magnifier;

    /// <summary>
    /// Controls a virtual mouse (an emulated cursor). This class takes care about updating the cursor position
    /// and performing clicks when needed.
    /// </summary>
    public class MouseControl: IWindowsControlMode, IDisposable
    {
        private const ulong InvalidTimestamp = ulong.MaxValue;
        /// <summary>
        /// Number of milliseconds Magnifier_Clicked blocks its thread between warping the cursor
        /// and clicking.
        /// </summary>
        private const int ClickDelay = 200;

        /// <summary>
        /// The machine that controls the current state of the application.
        /// </summary>
        private WindowsControlStateMachine _stateMachine;

        /// <summary>
        /// The feedback window. Is used to provide user feedback when the virtual mouse is clicked.
        /// </summary>
        private IFeedbackWindow _feedbackWindow;

        /// <summary>
        /// The dispatcher we're expected to use.
        /// </summary>
        private Dispatcher _dispatcher;
        
        /// <summary>
        /// Used to report errors and warnings.
        /// </summary>
        private IErrorReportingService _errorReportingService;

        /// <summary>
        /// Owned by this instance: Dispose disposes it. Receives every position change, button
        /// press and cursor image change made here.
        /// </summary>
        private IMouseCursor _mouseCursor;

        private WindowsControlSettings _windowsControlSettings;

        /// <summary>
        /// Replaced as a whole by UpdateInteractionSettings; DwellTime and ActivationMethod are
        /// nullable, and a missing value turns off dwell activation.
        /// </summary>
        private InteractionSettings _interactionSettings;

        private IMagnifierModel _magnifier;

        /// <summary>
        /// True from StartDwelling until StopDwelling, so the feedback window is hidden once per
        /// dwell and is re-centred on the gaze only while a dwell runs.
        /// </summary>
        private bool _isDwelling;

        /// <summary>
        /// True only between Drag and Drop, while this instance holds the left button down.
        /// </summary>
        private bool _isDragging;

        /// <summary>
        /// Cursor position when the drag began; AbortDragOperation moves the cursor back here
        /// before it releases the button.
        /// </summary>
        private Point _dragStartPosition;

        /// <summary>
        /// True only while a Click or DoubleClick call on the mouse cursor is running; during that
        /// time UpdateCursorPosition moves nothing.
        /// </summary>
        private bool _clickLock;

        /// <summary>
        /// Set by every OnClick, true when the signal came from the right button. ActivateInner
        /// then clicks with the right button and refuses to drag. SingleClick and DoubleClick reset
        /// it.
        /// </summary>
        private bool _rightButtonClickOverride;

        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseControl"/> class.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="feedbackWindow">The feedback window.</param>
        /// <param name="dispatcher">The dispatcher to use.</param>
        /// <param name="errorReportingService">The error reporting service.</param>
        /// <param name="mouseCursor">The mouse cursor.</param>
        /// <param name="windowsControlSettings">The Windows control settings.</param>
        /// <param name="interactionSettings">The interaction settings.</param>
        /// <param name="magnifier">
        /// The magnifier.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="state"/>, <paramref name="feedbackWindow"/>, <paramref name="dispatcher"/>,
        /// <paramref name="errorReportingService"/>, <paramref name="mouseCursor"/>,
        /// <paramref name="windowsControlSettings"/>, <paramref name="interactionSettings"/> or
        /// <paramref name="magnifier"/> is null.
        /// </exception>
        public MouseControl(
            WindowsControlStateMachine state,
            IFeedbackWindow feedbackWindow,
            Dispatcher dispatcher,
            IErrorReportingService errorReportingService,
            IMouseCursor mouseCursor,
            WindowsControlSettings windowsControlSettings,
            InteractionSettings interactionSettings,
            IMagnifierModel magnifier)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            if (feedbackWindow == null)
            {
                throw new ArgumentNullException("feedbackWindow");
            }

            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }

            if (mouseCursor == null)
            {
                throw new ArgumentNullException("mouseCursor");
            }

            if (windowsControlSettings == null)
            {
                throw new ArgumentNullException("windowsControlSettings");
            }

            if (interactionSettings == null)
            {
                throw new ArgumentNullException("interactionSettings");
            }

            if (magnifier == null)
            {
                throw new ArgumentNullException("magnifier");
            }

            // Every argument was checked for null above, so none of these fields can be null until
            // Dispose clears them.
            _dispatcher = dispatcher;
            _errorReportingService = errorReportingService;

            _stateMachine = state;
            // Handlers are attached before the settings calls below so that no state change is
            // missed; Dispose detaches exactly this set.
            _stateMachine.CurrentClickMethodChanged += OnCurrentClickMethodChanged;
            _stateMachine.CurrentClickButtonChanged += OnCurrentClickButtonChanged;
            _stateMachine.CurrentInteractionModeChanged += OnCurrentInteractionModeChanged;
            _stateMachine.CurrentInteractionMethodChanged += OnCurrentInteractionMethodChanged;
            _stateMachine.IsMouseControlEnabledChanged += OnIsMouseControlEnabledChaged;
            _stateMachine.OngoingOperationChanged += OnOngoingOperationChanged;
            _stateMachine.IsCurrentlySelectingRegionChanged += OnIsCurrentlySelectingRegionChanged;
            _stateMachine.IsWindowsControlInteractionBlockedChanged += OnIsWindowsControlInteractionBlockedChanged;
            _stateMachine.IsMagnifierEnabledChanged += OnIsMagnifierEnabledChanged;

            _feedbackWindow = feedbackWindow;

            _mouseCursor = mouseCursor;

            _magnifier = magnifier;
            _magnifier.ZoomedOut += Magnifier_ZoomedOut;
            _magnifier.Clicked += Magnifier_Clicked;
            _magnifier.WindowBroughtToTop += Magnifier_WindowBroughtToTop;

            // Runs last because it writes the magnifier, which must already be assigned.
            // UpdateInteractionSettings then finds _interactionSettings still null and so always
            // pushes the first feedback settings to the feedback window.
            UpdateWindowsControlSettings(windowsControlSettings);
            UpdateInteractionSettings(interactionSettings);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="MouseControl"/> class.
        /// </summary>
        ~MouseControl()
        {
            // Only marks the instance disposed; handlers and the mouse cursor are released only
            // through Dispose().
            Dispose(false);
        }

        /// <summary>
        /// Releases all resources owned by this instance.
        /// </summary>
        /// <param name="disposing">Method called by ways of Dispose() call.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Detaches from the state machine and the magnifier so they stop calling this
            // instance, then nulls the fields. That is why every handler checks _disposed first. A
            // second Dispose call changes nothing.
            if (disposing && !_disposed)
            {
                if (_stateMachine != null)
                {
                    _stateMachine.CurrentClickMethodChanged -= OnCurrentClickMethodChanged;
                    _stateMachine.CurrentClickButtonChanged -= OnCurrentClickButtonChanged;
                    _stateMachine.CurrentInteractionModeChanged -= OnCurrentInteractionModeChanged;
                    _stateMachine.CurrentInteractionMethodChanged -= OnCurrentInteractionMethodChanged;
                    _stateMachine.IsMouseControlEnabledChanged -= OnIsMouseControlEnabledChaged;
                    _stateMachine.OngoingOperationChanged -= OnOngoingOperationChanged;
                    _stateMachine.IsCurrentlySelectingRegionChanged -= OnIsCurrentlySelectingRegionChanged;
                    _stateMachine.IsWindowsControlInteractionBlockedChanged -= OnIsWindowsControlInteractionBlockedChanged;
                    _stateMachine.IsMagnifierEnabledChanged -= OnIsMagnifierEnabledChanged;

                    _stateMachine = null;
                }

                _dispatcher = null;
                _errorReportingService = null;
                _feedbackWindow = null;

                if (_magnifier != null)
                {
                    _magnifier.ZoomedOut -= Magnifier_ZoomedOut;
                    _magnifier.Clicked -= Magnifier_Clicked;
                    _magnifier.WindowBroughtToTop -= Magnifier_WindowBroughtToTop;

                    _magnifier = null;
                }

                if (_mouseCursor != null)
                {
                    _mouseCursor.Dispose();
                    _mouseCursor = null;
                }
            }

            _disposed = true;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1204:StaticElementsMustAppearBeforeInstanceElements", Justification = "A better place for this property at the moment.")]
        private bool IsControllingCursor
        {
            get
            {
                // All five must hold for gaze to move the cursor or for a click signal to act,
                // e.g. with InteractionMethod other than Dwell the cursor never follows the gaze.
                return _stateMachine.IsMouseControlEnabled
                       && _stateMachine.CurrentWindowsControlMode == WindowsControlMode.MouseEmulation
                       && _stateMachine.CurrentInteractionMode == InteractionMode.Activate
                       && _stateMachine.CurrentInteractionMethod == InteractionMethod.Dwell
                       && !_stateMachine.IsWindowsControlInteractionBlocked;
            }
        }

        [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1204:StaticElementsMustAppearBeforeInstanceElements", Justification = "A better place for this property at the moment.")]
        private bool IsActivationAllowed
        {
            get
            {
                // && binds tighter than ||, so while the menu is being moved activation is always
                // allowed, which lets Activate end the move. Otherwise every condition after the
                // || must hold.
                return _stateMachine.OngoingOperation == WindowsControlOperations.MovingTheWindowsControlMenu 
                       || _stateMachine.CurrentClickMethod != ClickMethod.None
                       && _stateMachine.CurrentClickMethod != ClickMethod.Disabled
                       && !_stateMachine.IsCurrentlySelectingRegion
                       && !_stateMachine.IsWindowsControlInteractionBlocked
                       && _stateMachine.CurrentInteractionMode == InteractionMode.Activate
                       && _stateMachine.OngoingOperation != WindowsControlOperations.Scrolling
                    ;
            }
        }

        [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1204:StaticElementsMustAppearBeforeInstanceElements", Justification = "A better place for this property at the moment.")]
        private bool ShouldHideCursor
        {
            get
            {
                // Applies only with Dwell and mouse control on; then any one listed state hides
                // the cursor. Because IsControllingCursor also needs both of these, clicking set
                // to Disabled while controlling the cursor gives the hidden image.
                return _stateMachine.CurrentInteractionMethod == InteractionMethod.Dwell
                    && _stateMachine.IsMouseControlEnabled
                    && (_stateMachine.CurrentClickMethod == ClickMethod.Disabled ||
                        _stateMachine.IsCurrentlySelectingRegion ||
                        _stateMachine.IsWindowsControlInteractionBlocked ||
                        _stateMachine.OngoingOperation == WindowsControlOperations.MovingTheWindowsControlMenu ||
                        _stateMachine.OngoingOperation == WindowsControlOperations.Scrolling ||
                        _stateMachine.OngoingOperation == WindowsControlOperations.Magnifying ||
                        _stateMachine.CurrentInteractionMode == InteractionMode.Hide);
            }
        }

        [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1204:StaticElementsMustAppearBeforeInstanceElements", Justification = "A better place for this property at the moment.")]
        private bool ShouldShowMagnifier
        {
            get
            {
                // Magnifying is not in the list, so the magnifier stays enabled while it is zoomed
                // in; Dragging is, so starting a drag disables it.
                return IsControllingCursor
                       && _stateMachine.CurrentInteractionMode != InteractionMode.Hide
                       && _stateMachine.IsMagnifierEnabled
                       && _stateMachine.CurrentClickMethod != ClickMethod.None
                       && _stateMachine.CurrentClickMethod != ClickMethod.Disabled
                       && _stateMachine.OngoingOperation != WindowsControlOperations.Scrolling
                       && !_stateMachine.IsCurrentlySelectingRegion
                       && !_stateMachine.IsWindowsControlInteractionBlocked
                       && _stateMachine.OngoingOperation != WindowsControlOperations.MovingTheWindowsControlMenu
                       && _stateMachine.OngoingOperation != WindowsControlOperations.Dragging;
            }
        }

        /// <summary>
        /// Method that is called when a click has been registered.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="args">
        /// The ClickButtonEventArgs.
        /// </param>
        public void OnClick(object sender, ClickButtonEventArgs args)
        {
            if (_disposed)
            {
                return;
            }

            // Outside the controlled state a click signal is dropped and the override flag keeps
            // its old value. IsActivationAllowed is checked later, inside Activate.
            if (IsControllingCursor)
            {
                // A right-button signal makes this activation use the right button whatever
                // CurrentClickButton is.
                _rightButtonClickOverride = args.Button == MouseButton.Right;
                Activate();
            }
        }

        /// <summary>
        /// Method that is called when new coordinates have been received.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The coordinate to use.
        /// </param>
        public void OnCoordinateChanged(object sender, CoordinateEventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // Gaze data can arrive on another thread; the handler re-queues itself on the
            // dispatcher, so coordinates are handled in arrival order and the _disposed check runs
            // again when the queued call runs.
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.BeginInvoke(new EventHandler<CoordinateEventArgs>(OnCoordinateChanged), sender, e);
                return;
            }

            UpdateCursorPosition(e.CoordinateItem);
        }

        /// <summary>
        /// Method that is called when a fixation has been started.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The TimestampedPoint object of the fixation.
        /// </param>
        public void OnFixationStarted(object sender, CoordinateEventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // StartDwelling reads DwellTime.Value, so both settings must be present before a dwell
            // can start.
            if (!_interactionSettings.DwellTime.HasValue || !_interactionSettings.ActivationMethod.HasValue)
            {
                return;
            }

            if (_interactionSettings.ActivationMethod.Value == ActivationMethod.Dwell)
            {
                if (IsControllingCursor && IsActivationAllowed)
                {
                    StartDwelling(e.CoordinateItem);
                }
            }
        }

        /// <summary>
        /// Method that is called when a fixation has ended.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The object containing timestamp and the last position of the fixation.
        /// </param>
        public void OnFixationEnded(object sender, FixationEndEventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // Runs before any check, so the dwell feedback is hidden at the end of every fixation,
            // even when nothing is activated.
            StopDwelling();

            if (_interactionSettings.ActivationMethod.HasValue)
            {
                // Only a fixation that lasted the full dwell (FixationCompleted) clicks; the
                // cursor is first moved to the fixation's last point so the action lands there.
                if (_interactionSettings.ActivationMethod.Value == ActivationMethod.Dwell
                    && IsControllingCursor
                    && IsActivationAllowed
                    && e.FixationCompleted)
                {
                    UpdateCursorPosition(e.CoordinateItem);
                    Activate();
                }
            }
        }

        /// <summary>
        /// Update interaction related settings.
        /// </summary>
        /// <param name="settings">The new interaction settings.</param>
        public void UpdateInteractionSettings(InteractionSettings settings)
        {
            if (_disposed)
            {
                return;
            }

            // The feedback window is updated only on the first call or when the feedback settings
            // differ by Equals, so repeating the same settings does not reconfigure it.
            if (_interactionSettings == null || !_interactionSettings.FeedbackSettings.Equals(settings.FeedbackSettings))
            {
                _feedbackWindow.SetFeedbackSettings(settings.FeedbackSettings);
            }

            _interactionSettings = settings;
        }

        /// <summary>
        /// Update setting for all Windows Control modes.
        /// </summary>
        /// <param name="settings">The new Windows Control settings.</param>
        public void UpdateWindowsControlSettings(WindowsControlSettings settings)
        {
            if (_disposed)
            {
                return;
            }

            // The cursor image is not refreshed here; UseCustomCursors is next read when a
            // state-machine event calls UpdateCursor.
            _windowsControlSettings = settings;

            _magnifier.ZoomFactor = _windowsControlSettings.MouseEmulationSettings.ZoomFactor;
            // MagnifierSize sets both width and height, so the magnifier is always square.
            _magnifier.MagnifierWidth = _windowsControlSettings.MouseEmulationSettings.MagnifierSize;
            _magnifier.MagnifierHeight = _windowsControlSettings.MouseEmulationSettings.MagnifierSize;
        }

        private void OnIsMouseControlEnabledChaged(object sender, EventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // A dwell may run only while mouse control is on; disabling it also hides the
            // feedback.
            if (!_stateMachine.IsMouseControlEnabled)
            {
                StopDwelling();
            }

            UpdateCursor();
            UpdateMagnifierVisibility();
        }

        private void OnCurrentInteractionMethodChanged(object sender, EventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // Dwell feedback belongs to the Dwell method only, so switching to another method
            // cancels any running dwell.
            if (_stateMachine.CurrentInteractionMethod != InteractionMethod.Dwell)
            {
                StopDwelling();
            }

            UpdateCursor();
            UpdateMagnifierVisibility();
        }

        private void OnCurrentInteractionModeChanged(object sender, EventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // Leaving the Activate mode cancels a running dwell; IsControllingCursor needs
            // Activate too, so the cursor image and magnifier change with it.
            if (_stateMachine.CurrentInteractionMode != InteractionMode.Activate)
            {
                StopDwelling();
            }

            UpdateCursor();
            UpdateMagnifierVisibility();
        }

        private void OnOngoingOperationChanged(object sender, EventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // Any operation other than Dragging, including None, cancels a drag in progress: the
            // cursor returns to where it started and the button is released.
            if (_stateMachine.OngoingOperation != WindowsControlOperations.Dragging)
            {
                AbortDragOperation();
            }

            UpdateCursor();
            UpdateMagnifierVisibility();
        }

        private void OnCurrentClickButtonChanged(object sender, EventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // Changing the button invalidates a dwell aimed at the old button. The magnifier is
            // not updated because ShouldShowMagnifier does not depend on the button.
            StopDwelling();
            UpdateCursor();
        }

        private void OnCurrentClickMethodChanged(object sender, EventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // A new click method cancels the dwell and may switch the cursor image (e.g. Single to
            // Drag gives DragDrop) and the magnifier's visibility.
            StopDwelling();
            UpdateCursor();
            UpdateMagnifierVisibility();
        }

        private void OnIsCurrentlySelectingRegionChanged(object sender, EventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            UpdateCursor();
            UpdateMagnifierVisibility();
        }

        private void OnIsWindowsControlInteractionBlockedChanged(object sender, EventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // Only the start of blocking cancels a dwell; unblocking just refreshes the cursor and
            // magnifier.
            if (_stateMachine.IsWindowsControlInteractionBlocked)
            {
                StopDwelling();
            }

            UpdateCursor();
            UpdateMagnifierVisibility();
        }

        private void OnIsMagnifierEnabledChanged(object sender, EventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // Only the magnifier depends on this flag; the cursor image does not.
            UpdateMagnifierVisibility();
        }

        [SuppressMessage(
            "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "May not crash on external input.")]
        private void StartDwelling(TimestampedPoint point)
        {
            // The feedback window gets the point after ScreenArea.PixelsToDiu, while the real
            // cursor elsewhere is set with the raw point.
            Point pixelPosition = ScreenArea.PixelsToDiu(point.Point);
            _feedbackWindow.StartDwell(pixelPosition, _interactionSettings.DwellTime.Value);
            // Set after StartDwell; a new fixation while a dwell runs restarts the feedback at the
            // new point.
            _isDwelling = true;
        }

        private void StopDwelling()
        {
            if (_isDwelling)
            {
                _isDwelling = false;
                _feedbackWindow.Hide();
            }
        }

        private void AbortDragOperation()
        {
            // Does nothing unless this instance started the drag, so state changes without a drag
            // have no effect.
            if (_isDragging)
            {
                _mouseCursor.SetPosition(_dragStartPosition);
                Drop();
            }
        }

        private void UpdateMagnifierVisibility()
        {
            _magnifier.IsEnabled = ShouldShowMagnifier;
        }

        private void UpdateCursor()
        {
            // Choice order: neither controlling nor hiding gives Default; hiding beats
            // controlling; otherwise the image follows the click method and button.
            if (!IsControllingCursor && !ShouldHideCursor)
            {
                _mouseCursor.Cursor = "Default";
                return;
            }

            if (ShouldHideCursor)
            {
                _mouseCursor.Cursor = "Hidden";
                return;
            }

            // Example: Single with Right gives "RightSingleClick", and Drag gives "Dragged" only
            // once OngoingOperation is Dragging. Click methods without a case keep the current
            // image.
            if (_windowsControlSettings.MouseEmulationSettings.UseCustomCursors)
            {
                switch (_stateMachine.CurrentClickMethod)
                {
                    case ClickMethod.None:
                        _mouseCursor.Cursor = "MoveOnly";
                        break;

                    case ClickMethod.Single:
                        switch (_stateMachine.CurrentClickButton)
                        {
                            case MouseButton.Left:
                                _mouseCursor.Cursor = "LeftSingleClick";
                                break;

                            case MouseButton.Right:
                                _mouseCursor.Cursor = "RightSingleClick";
                                break;

                            default:
                                _mouseCursor.Cursor = "SingleClick";
                                break;
                        }

                        break;

                    case ClickMethod.Double:
                        switch (_stateMachine.CurrentClickButton)
                        {
                            case MouseButton.Left:
                                _mouseCursor.Cursor = "LeftDoubleClick";
                                break;

                            case MouseButton.Right:
                                _mouseCursor.Cursor = "RightDoubleClick";
                                break;

                            default:
                                _mouseCursor.Cursor = "DoubleClick";
                                break;
                        }

                        break;

                    case ClickMethod.Drag:
                        if (_stateMachine.OngoingOperation == WindowsControlOperations.Dragging)
                        {
                            _mouseCursor.Cursor = "Dragged";
                        }
                        else
                        {
                            _mouseCursor.Cursor = "DragDrop";
                        }

                        break;

                    default:
                        break;
                }
            }
            else
            {
                _mouseCursor.Cursor = "Default";
            }
        }

        [SuppressMessage(
            "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "May not crash on external input.")]
        private void UpdateCursorPosition(TimestampedPoint point)
        {
            // The rest runs only in the controlled state and never while a click is being sent.
            if (IsControllingCursor && !_clickLock)
            {
                // In magnifying mode we don't want to move the cursor until magnifying is completed.
                Point pixelPosition = ScreenArea.PixelsToDiu(point.Point);

                // The magnifier follows the gaze only when no operation is running, so it stays
                // put once zoomed in or while dragging.
                if (_stateMachine.IsMagnifierEnabled && _stateMachine.OngoingOperation == WindowsControlOperations.None)
                {
                    _magnifier.CenterAround(pixelPosition);
                }

                // While magnifying, the real cursor stays still and only the magnifier's own
                // cursor moves, at the end of this method. A drag does move it, which carries the
                // held button along.
                if (_stateMachine.CurrentInteractionMethod == InteractionMethod.Dwell
                    && _stateMachine.CurrentClickMethod != ClickMethod.Disabled
                    && _stateMachine.OngoingOperation != WindowsControlOperations.Magnifying)
                {
                    _mouseCursor.SetPosition(point.Point);
                }

                // Keeps the dwell feedback under the gaze as it drifts within a fixation.
                if (_isDwelling)
                {
                    _feedbackWindow.CenterAround(pixelPosition);
                }

                if (_stateMachine.OngoingOperation == WindowsControlOperations.Magnifying)
                {
                    _magnifier.SetCursorPosition(pixelPosition);
                }
            }
        }

        private void Activate()
        {
            if (_disposed)
            {
                return;
            }

            // Callers on other threads (OnClick from the click signal, for example) are queued to
            // the dispatcher, so all mouse actions and state writes below run on one thread.
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.BeginInvoke(new Action(Activate));
                return;
            }

            bool animateActivate = false;

            // What activation does depends on the operation in progress; operations without a
            // case, and disallowed activations, do nothing.
            if (IsActivationAllowed)
            {
                switch (_stateMachine.OngoingOperation)
                {
                    case WindowsControlOperations.None:
                        // With the magnifier shown, the first activation only zooms in; the click
                        // happens on the next activation, in the Magnifying case.
                        if (_stateMachine.IsMagnifierEnabled && ShouldShowMagnifier)
                        {
                            ZoomIn();
                        }
                        else
                        {
                            animateActivate = ActivateInner();
                        }

                        break;

                    // A second activation while dragging drops at the current cursor position.
                    case WindowsControlOperations.Dragging:
                        Drop();
                        animateActivate = true;

                        break;

                    case WindowsControlOperations.MovingTheWindowsControlMenu:
                        _stateMachine.OngoingOperation = WindowsControlOperations.None;

                        break;

                    // The magnifier is asked to click; the real click follows in
                    // Magnifier_Clicked.
                    case WindowsControlOperations.Magnifying:
                        ZoomClick();

                        break;
                }
            }

            // The activation animation plays only for a performed click, drag start or drop, never
            // for a zoom-in or for ending a menu move.
            if (animateActivate)
            {
                _feedbackWindow.AnimateActivate();
            }
        }

        /// <summary>
        /// Performs the current click method with the override button if set; returns whether a
        /// mouse action happened. None, Disabled and refused drags return false.
        /// </summary>
        private bool ActivateInner()
        {
            switch (_stateMachine.CurrentClickMethod)
            {
                case ClickMethod.Single:
                    SingleClick(_rightButtonClickOverride ? MouseButton.Right : _stateMachine.CurrentClickButton);
                    return true;

                case ClickMethod.Double:
                    DoubleClick(_rightButtonClickOverride ? MouseButton.Right : _stateMachine.CurrentClickButton);
                    return true;

                case ClickMethod.Drag:
                    // A drag needs the left button, no right-button signal and the mouse cursor's
                    // own permission; otherwise Drag falls through to false and nothing is
                    // pressed.
                    if (_stateMachine.CurrentClickMethod == ClickMethod.Drag
                        && _stateMachine.CurrentClickButton == MouseButton.Left
                        && !_rightButtonClickOverride
                        && _mouseCursor.IsDraggingAllowed)
                    {
                        Drag();
                        return true;
                    }

                    break;
            }

            return false;
        }

        private void Drag()
        {
            // The button goes down first and the start position is read afterwards. _isDragging is
            // set before OngoingOperation, so the change event sees a drag in progress and does
            // not abort it.
            _mouseCursor.ButtonDown(MouseButton.Left);
            _isDragging = true;
            _dragStartPosition = _mouseCursor.GetPosition();
            _stateMachine.OngoingOperation = WindowsControlOperations.Dragging;
        }

        private void Drop()
        {
            // Repeated calls, or a drop with no drag started here, release nothing.
            if (!_isDragging)
            {
                return;
            }

            _mouseCursor.ButtonUp(MouseButton.Left);
            // Cleared before OngoingOperation changes, so if that change raises
            // OngoingOperationChanged, AbortDragOperation finds no drag and leaves the cursor
            // where it is.
            _isDragging = false;
            _stateMachine.OngoingOperation = WindowsControlOperations.None;
        }

        private void SingleClick(MouseButton button)
        {
            // The lock keeps gaze updates from moving the cursor while the click is sent.
            _clickLock = true;
            _mouseCursor.Click(button);
            _clickLock = false;
            _rightButtonClickOverride = false;

            // The switch back to Left depends on the state machine's button, not on the override:
            // a right click from the click signal while Left is selected changes nothing.
            if (_windowsControlSettings.MouseEmulationSettings.AutoSwitchToLeftClickAfterRightClick
                && _stateMachine.CurrentClickButton == MouseButton.Right)
            {
                _stateMachine.CurrentClickButton = MouseButton.Left;
            }
        }

        private void DoubleClick(MouseButton button)
        {
            // We probably don't want to do a double-right-click (this is expensive in the OS).
            if (button == MouseButton.Right)
            {
                // Right double-clicks become a single right click, which also takes the
                // auto-switch to Left in SingleClick.
                SingleClick(button);
                return;
            }

            _clickLock = true;
            _mouseCursor.DoubleClick(button);
            _clickLock = false;
            // Unlike SingleClick, the click button is never switched back here.
            _rightButtonClickOverride = false;
        }

        private void Magnifier_ZoomedOut(object sender, EventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // The magnifier has zoomed out without a click is ok. The magnifier might have zoomed out because the
            // magnifier no longer contained the cursor or because it wasn't touched within a certain time.
            if (_stateMachine.OngoingOperation == WindowsControlOperations.Magnifying)
            {
                _stateMachine.OngoingOperation = WindowsControlOperations.None;
            }
        }

        [SuppressMessage(
            "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "May not crash on external input.")]
        private void Magnifier_Clicked(object sender, MagnifierClickEventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // Clicks that arrive when not magnifying are ignored.
            if (_stateMachine.OngoingOperation == WindowsControlOperations.Magnifying)
            {
                // Windows seems to require that there actually is a mouse move to the click point, otherwise the click can be dropped.
                // This is a brute force work-around. Note, it is necessary to warp the cursor to 0,0 before warping back to the
                // click point. Otherwise the mouse click position won't change position fast enough for the OS to realize a
                // mouse move was done.
                Point oldCursorPos = new Point(0.0, 0.0);
                System.Drawing.Rectangle screenSize = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                Point currentCursorPos = _mouseCursor.GetPosition();

                // The warp target must differ from the current position. Example: with the cursor
                // already at (0,0) on a 1920x1080 primary screen, it warps to (1920,1080) and then
                // to e.Position.
                if (currentCursorPos.X == oldCursorPos.X && currentCursorPos.Y == oldCursorPos.Y)
                {
                    oldCursorPos = new Point(screenSize.Right, screenSize.Bottom);
                }

                _mouseCursor.SetPosition(oldCursorPos);
                _mouseCursor.SetPosition(e.Position);

                // Blocks the thread running this handler for ClickDelay ms before the click is
                // sent.
                System.Threading.Thread.Sleep(ClickDelay);

                // The click uses the current click method and button, as a direct activation
                // would; a drag started here sets OngoingOperation to Dragging.
                if (ActivateInner())
                {
                    _feedbackWindow.AnimateActivate();
                }

                // After a drag started above, OngoingOperation is Dragging, so only a plain click
                // or no action returns it to None.
                if (_stateMachine.OngoingOperation == WindowsControlOperations.Magnifying)
                {
                    _stateMachine.OngoingOperation = WindowsControlOperations.None;
                }
            }
        }

        private void Magnifier_WindowBroughtToTop(object sender, EventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // Whenever the magnifier window is brought to the top of the window z-order, the feedback
            // window must also be brought to the top - otherwise it will be obscured.
            if (_isDwelling)
            {
                _feedbackWindow.BringToTop();
            }
        }

        private void ZoomIn()
        {
            // Zooming starts only from no operation, so a second zoom-in while magnifying or
            // dragging is ignored.
            if (_stateMachine.OngoingOperation != WindowsControlOperations.None)
            {
                return;
            }

            // The dwell feedback is hidden before zooming, and setting Magnifying then hides the
            // cursor through ShouldHideCursor and stops the magnifier following the gaze.
            StopDwelling();
            _magnifier.ZoomIn();
            _stateMachine.OngoingOperation = WindowsControlOperations.Magnifying;
        }

        private void ZoomClick()
        {
            // The dwell that triggered this click is finished, so its feedback is hidden before
            // the magnifier acts.
            StopDwelling();
            _magnifier.Click();
        }
    }
}
