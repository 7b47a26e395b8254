/*
 * Side-docked taskbar window that slides in and out by animating the X offset of a
 * TranslateTransform over 400 ms. A side change runs in two halves: it pans out on the old side,
 * then pans in on the new one. Show, hide and side changes record their step in
 * _currentAnimationType and in the scheduled event args, and the clock's Completed handler reads
 * these to finish the step and raise the changed events. Grid row heights are recomputed on the UI
 * thread after a short delay whenever the size, a refresh or the keyboard dock side changes.
 */
namespace Tobii.GazeSelection.Taskbar.Views.BarWindows
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using Common;
    using Common.DisplayAreaHandling;
    using Common.Settings;
    using ZalreRia.SharedComponents.Extensions;
    using ZalreRia.SharedComponents.Logging;
    using ViewModels;

    /// <summary>
    /// Interaction logic for DockedTaskbarWindow.xaml
    /// </summary>
    public partial class DockedTaskbarWindow : DockedWindow
    {
        /// <summary>
        /// Delay in milliseconds before the row layout runs after a size change, a load or a
        /// keyboard side change; Refresh(true) uses 0 instead.
        /// </summary>
        private const int WindowSizeChangedGracePeriodInMs = 200;
        private const string WindowName = "DockedTaskbarWindow";
        /// <summary>
        /// Application-defined messages handled in WndProc: the first hides a visible bar, the
        /// second sets CoverWindowsTaskbar from wParam.
        /// </summary>
        private const int WM_BARVISIBLE = 0x8001;
        private const int WM_BARCOVERING = 0x8002;
        private readonly IDisplayAreaProvider _displayAreaProvider;
        private readonly Action _invalidateLayoutAction;
        /// <summary>
        /// Set as the RenderTransform, so the pans move the drawn window by changing this X offset
        /// while Left stays where it is.
        /// </summary>
        private readonly TranslateTransform _translateTransform = new TranslateTransform(0, 0);
        /// <summary>
        /// Guards the animation state fields. Wherever this class takes both locks, DockSideLock is
        /// entered first, then this one.
        /// </summary>
        private readonly object _animationLock = new object();

        private AnimationType _currentAnimationType = AnimationType.None;
        /// <summary>
        /// Old and new side of the change in progress; the halfway and final completion steps both
        /// read it.
        /// </summary>
        private DockSideChangeEventArgs _scheduledDockSideChange;
        /// <summary>
        /// Visibility pair that OnVisibilityChanged reports once the show or hide animation has
        /// completed.
        /// </summary>
        private VisibilityChangeEventArgs _scheduledVisibilityChangeCompletedEvent;
        /// <summary>
        /// Clock of the latest animation; a completion from any earlier clock is ignored.
        /// </summary>
        private AnimationClock _currentAnimationClock;

        /// <summary>
        /// The change callback routes every new value through the CLR setter, so a binding-driven
        /// change also re-lays out the rows.
        /// </summary>
        internal static readonly DependencyProperty KeyboardDockSideProperty = DependencyProperty.Register(
            "KeyboardDockSide",
            typeof(KeyboardDockSide),
            typeof(DockedTaskbarWindow),
            new PropertyMetadata(OnKeyboardDockSidePropertyChanged));

        public DockedTaskbarWindow(IDisplayAreaProvider displayAreaProvider)
        {
            InitializeComponent();
            _displayAreaProvider = displayAreaProvider;
            // Reads the stored side and subscribes to later changes of the setting before the
            // window is first shown.
            InitializeDockSide();

            Title = "TaskbarWindow";
            ShowActivated = false;

            // Cached so that ForceRepaint queues the same delegate each time.
            _invalidateLayoutAction = () => ParentLayoutInvalidated(this);

            RegisterName(WindowName, this);
            // X starts at 0, the docked position; every pan moves away from that offset or back to
            // it.
            RenderTransform = _translateTransform;

            // The taskbar view model follows the bar's dock side and visibility, and the bar makes
            // room for a docked keyboard as the view model reports it. Two-way, as the property
            // setter writes the value again, which would replace a one-way binding.
            DataContextChanged += OnDataContextChanged;
            SetBinding(KeyboardDockSideProperty, new Binding("KeyboardDockSide") { Mode = BindingMode.TwoWay });
        }

        /// <summary>
        /// Holds the argument of the most recent HideDockWindow call.
        /// </summary>
        public bool ShowTheShowWindowOnHide { get; set; }

        /// <summary>
        /// Forwards to the view model's flag: reads false and drops writes when DataContext is not
        /// a TaskbarViewModel.
        /// </summary>
        public bool ShowOverlay
        {
            get
            {
                var viewModel = (DataContext as TaskbarViewModel);
                return viewModel?.ShouldShowOverlay ?? false;
            }
            set
            {
                var viewModel = (DataContext as TaskbarViewModel);
                if (viewModel != null)
                {
                    viewModel.ShouldShowOverlay = value;
                }
            }
        }

        public KeyboardDockSide KeyboardDockSide
        {
            get { return (KeyboardDockSide)GetValue(KeyboardDockSideProperty); }
            // When the change callback writes the same value again, WPF raises no second callback
            // for an unchanged value, so the round trip stops after one pass. Each write still
            // schedules a row layout.
            set
            {
                SetValue(KeyboardDockSideProperty, value);
                UpdateRowLayout(WindowSizeChangedGracePeriodInMs);
            }
        }

        public static void OnKeyboardDockSidePropertyChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            var dockedTaskbar = sender as DockedTaskbarWindow;

            if (dockedTaskbar != null)
            {
                dockedTaskbar.KeyboardDockSide = (KeyboardDockSide)e.NewValue;
            }
        }

        public void ForceRepaint()
        {
            // The call is queued rather than made directly, so ForceRepaint may be called from any
            // thread and returns before the repaint.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, _invalidateLayoutAction);
        }

        public override void HideDockWindow(bool showTheShowWindow)
        {
            // Stored before any branch, so it holds even when this hide ends a side change.
            ShowTheShowWindowOnHide = showTheShowWindow;

            // A hide during a side change ends the change at once: the window is hidden without
            // its pan out and then takes the new side, as a hidden window does.
            if (IsDockSideChanging)
            {
                AbortAnimation();
                IsDockSideChanging = false;
                base.HideDockWindow(showTheShowWindow);
                // Applies the scheduled new side directly and skips the pan in that would have
                // followed.
                base.SetDockSide(_scheduledDockSideChange.NewValue);
                return;
            }

            lock (_animationLock)
            {
                if (_currentAnimationType != AnimationType.None)
                {
                    // Removing the running clock puts X back at its base value 0, which is where
                    // the pan out starts.
                    AbortAnimation();
                }

                // The old value is the current IsVisible; the completion handler raises this pair
                // once the window has been hidden.
                _scheduledVisibilityChangeCompletedEvent = new VisibilityChangeEventArgs(IsVisible, false);
                OnVisibilityChanging(IsVisible, false);

                StartPanOutAnimation();
            }
        }

        public override void ShowDockWindow()
        {
            lock (_animationLock)
            {
                if (_currentAnimationType != AnimationType.None)
                {
                    AbortAnimation();
                }

                _scheduledVisibilityChangeCompletedEvent = new VisibilityChangeEventArgs(IsVisible, true);
                OnVisibilityChanging(_scheduledVisibilityChangeCompletedEvent.OldVisibility,
                    _scheduledVisibilityChangeCompletedEvent.NewVisibility);

                // StartPanInAnimation calls Show first, so the window is visible while it slides
                // in.
                StartPanInAnimation();
            }
        }

        public override void Refresh(bool instant)
        {
            if (instant)
            {
                // Even with a 0 ms delay, the layout runs later on the dispatcher at Render
                // priority, not before Refresh returns.
                UpdateRowLayout(0);
            }
            else
            {
                UpdateRowLayout(WindowSizeChangedGracePeriodInMs);
            }
        }

        public override void SetDockSide(TaskbarDockSide newTaskbarDockSide)
        {
            // Avoid potential race conditions
            if (!Application.Current.CheckAccess())
            {
                // Runs again on the UI thread later; the caller returns before the side has
                // changed.
                Application.Current.Dispatcher.BeginInvoke(
                    new Action(() => SetDockSide(newTaskbarDockSide))
                    );
                return;
            }

            lock (DockSideLock)
            {
                if (DockSide == newTaskbarDockSide)
                {
                    return;
                }

                var oldDockSide = DockSide;

                // A hidden window switches at once, with no pan and without the changing or
                // changed events raised here.
                if (!IsVisible)
                {
                    base.SetDockSide(newTaskbarDockSide);
                    return;
                }

                if (IsDockSideChanging)
                {
                    // A new request during a running change cancels its animation and starts again
                    // from the current DockSide with fresh events.
                    AbortAnimation();
                }

                // Set before OnDockSideChanging, so handlers and AnimationCompleted treat the
                // change as in progress.
                IsDockSideChanging = true;
                OnDockSideChanging(oldDockSide, newTaskbarDockSide);

                lock (_animationLock)
                {
                    _scheduledDockSideChange = new DockSideChangeEventArgs(oldDockSide, newTaskbarDockSide);
                    // Only the first half starts here; AnimationCompletedForDockSideChange
                    // switches the side and then starts the pan in.
                    StartPanOutAnimation();
                }
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The Win32 handle exists only from OnSourceInitialized on, which is why the hook is
            // added here.
            var source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WndProc);
            }
            else
            {
                Log.Error("Could not add handler for Windows messages to docked taskbar bar window.");
            }
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            this.PreventFocus();

            // First layout after the grace period; SizeChanged is subscribed afterwards, so later
            // resizes re-lay out as well.
            UpdateRowLayout(WindowSizeChangedGracePeriodInMs);

            SizeChanged += WindowSizeChanged;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr winParam, IntPtr param, ref bool handled)
        {
            if (msg == WM_BARVISIBLE)
            {
                // Acts only when the native window is shown, and the hide asks for the show window
                // to appear.
                if (NativeMethods.IsWindowVisible(hwnd))
                {
                    HideDockWindow(true);
                }
            }
            else if (msg == WM_BARCOVERING)
            {
                // A wParam of 1 turns covering on; any other value turns it off.
                CoverWindowsTaskbar = (winParam.ToInt32() == 1);
            }
            // handled stays false, so WPF still processes every message.
            return IntPtr.Zero;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldViewModel = e.OldValue as TaskbarViewModel;
            if (oldViewModel != null)
            {
                // The taskbar event registration follows DataContext: the old model is
                // unregistered and only the new one stays registered with this window.
                oldViewModel.UnregisterTaskBarEvents(this);
            }

            var newViewModel = e.NewValue as TaskbarViewModel;
            if (newViewModel != null)
            {
                newViewModel.RegisterTaskBarEvents(this);
            }
        }

        private void WindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateRowLayout(WindowSizeChangedGracePeriodInMs);
        }

        private void UpdateRowLayout(int delay = WindowSizeChangedGracePeriodInMs)
        {
            // Each call schedules its own update, and calls close together are not merged. The
            // wait runs off the UI thread, and Dispatcher.Invoke brings the grid changes back onto
            // it at Render priority.
            Task.Delay(delay).ContinueWith(task =>
            {
                Dispatcher.Invoke(() =>
                    {
                        var workArea = _displayAreaProvider.DiuWorkArea;
                        if (Environment.OSVersion.IsWindows80())
                        {
                            // On Windows 8, don't draw the windows taskbar, which is on the bottom of the screen (that is why we do not have to pad at the bottom)
                            _upperPadding.Height = new GridLength(0);
                            _contentRow.Height = new GridLength(Height);
                            _lowerPadding.Height = new GridLength(0);
                        }
                        else
                        {
                            // Pads the top down to the work area. For example, work area Top 40
                            // with window Top 0 gives a padding of 40, and a window already below
                            // the work area top gets 0.
                            _upperPadding.Height = new GridLength(Math.Max(0, workArea.Top - Top));
                            _contentRow.Height = new GridLength(Height);
                        }

                        // Size with regards to taskbars
                        var viewModel = (DataContext as TaskbarViewModel);
                        if (viewModel != null)
                        {
                            // Reported before any keyboard adjustment, so the view model receives
                            // the full window height.
                            viewModel.TaskbarWindowHeight = Height;

                            if (KeyboardDockSide != KeyboardDockSide.None)
                            {
                                var availableScreenHeight = viewModel.GetAvailableScreenHeight;

                                // If the keyboard is to be shown on top of the taskbar, move the taskbar downwards
                                if (KeyboardDockSide == KeyboardDockSide.Top)
                                {
                                    // Replaces the earlier top padding. For example, a content row
                                    // of 1000 with 700 available gives a padding of 300, and the
                                    // row below becomes 700.
                                    _upperPadding.Height = new GridLength(_contentRow.Height.Value - availableScreenHeight);
                                }

                                // Resize my content
                                _contentRow.Height = new GridLength(availableScreenHeight);
                            }
                        }
                    },
                    DispatcherPriority.Render);
            });
        }

        private void StartPanOutAnimation()
        {
            lock (_animationLock)
            {
                _currentAnimationType = AnimationType.PanOut;
                // Moves one full width toward the dock side. For example, with Width 80, X goes
                // from 0 to 80 on the right and from 0 to -80 on the left.
                StartAnimation(0, DockSide == TaskbarDockSide.Right ? Width : -Width);
            }
        }

        private void StartPanInAnimation()
        {
            lock (_animationLock)
            {
                // Shown before the pan starts, as a hidden window would not display the slide.
                Show();
                _currentAnimationType = AnimationType.PanIn;
                // Mirror of the pan out: it starts one width out and ends at 0.
                StartAnimation(DockSide == TaskbarDockSide.Right ? Width : -Width, 0);
            }
        }

        private void StartAnimation(double from, double to)
        {
            var animation = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(400)));
            // A new clock is made for each animation and stored, so AnimationCompleted can tell it
            // apart from older ones.
            _currentAnimationClock = animation.CreateClock();
            _currentAnimationClock.Completed += AnimationCompleted;
            // Applying a clock to X replaces whatever clock was there before.
            _translateTransform.ApplyAnimationClock(TranslateTransform.XProperty, _currentAnimationClock);
        }

        private void AbortAnimation()
        {
            lock (_animationLock)
            {
                // Null removes the clock, so X falls back to 0; setting the type to None turns any
                // late completion into a no-op.
                _translateTransform.ApplyAnimationClock(TranslateTransform.XProperty, null);
                _currentAnimationType = AnimationType.None;
            }
        }

        private void AnimationCompleted(object sender, EventArgs e)
        {
            lock (DockSideLock)
            {
                lock (_animationLock)
                {
                    // A completion from a clock that has since been replaced is ignored.
                    if (sender != _currentAnimationClock)
                    {
                        return;
                    }

                    // IsDockSideChanging picks the path, so a side change goes through both halves
                    // while a show or hide needs only one.
                    if (IsDockSideChanging)
                    {
                        AnimationCompletedForDockSideChange();
                    }
                    else
                    {
                        AnimationCompletedForShowOrHide();
                    }
                }
            }
        }

        private void AnimationCompletedForShowOrHide()
        {
            lock (DockSideLock)
            {
                lock (_animationLock)
                {
                    switch (_currentAnimationType)
                    {
                        case AnimationType.None:
                            return;
                        case AnimationType.PanOut:
                            // The window is hidden only once it has slid fully out.
                            Hide();
                            break;
                        case AnimationType.PanIn:
                            break;
                    }

                    // Cleared before the event is raised, so a show or hide started from a handler
                    // begins from None.
                    _currentAnimationType = AnimationType.None;

                    // Stays null until the first show or hide has recorded a pair.
                    if (_scheduledVisibilityChangeCompletedEvent != null)
                    {
                        OnVisibilityChanged(
                            _scheduledVisibilityChangeCompletedEvent.OldVisibility,
                            _scheduledVisibilityChangeCompletedEvent.NewVisibility
                            );
                    }
                }
            }
        }

        private void AnimationCompletedForDockSideChange()
        {
            lock (DockSideLock)
            {
                lock (_animationLock)
                {
                    switch (_currentAnimationType)
                    {
                        case AnimationType.None:
                            return;
                        case AnimationType.PanOut:
                            // The side switches while the window is out of view, and the window is
                            // hidden so the pan in starts on the new side.
                            DockSide = _scheduledDockSideChange.NewValue;
                            Hide();

                            ForceRepaint();
                            Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
                            {
                                var handler = DockSideChangeAnimationHalfwayComplete;
                                if (handler != null)
                                {
                                    handler(this,
                                        new DockSideChangeEventArgs(
                                            _scheduledDockSideChange.OldValue,
                                            _scheduledDockSideChange.NewValue)
                            );
                                }
                                // StartPanInAnimation shows the window and sets the type to PanIn,
                                // so the next completion ends the side change.
                                StartPanInAnimation();

                            }));
                            break;
                        case AnimationType.PanIn:
                            // The changed event is raised while IsDockSideChanging is still true,
                            // and the flag is cleared only afterwards.
                            OnDockSideChanged(_scheduledDockSideChange.OldValue, _scheduledDockSideChange.NewValue);
                            IsDockSideChanging = false;
                            _currentAnimationType = AnimationType.None;
                            break;
                    }
                }
            }
        }

        private void InitializeDockSide()
        {
            SettingsStore.Instance.RegisterSettingsChangedListener<TaskbarDockSide>(
                GazeSelectionSettings.TaskbarDockSide,
                OnTaskbarDockSideSettingChanged);

            // The initial value goes straight to the DockSide property rather than through
            // SetDockSide, so no pan runs; later setting changes do go through SetDockSide.
            DockSide = SettingsStore.Instance.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide);
        }

        private void OnTaskbarDockSideSettingChanged(object sender, SettingsChangedEventArgs<TaskbarDockSide> e)
        {
            SetDockSide(e.NewValue);
        }

        // Used to keep track of any currently running animation
        private enum AnimationType
        {
            None,
            PanOut,
            PanIn
        }

        /// <summary>
        /// Raised after the side has switched and just before the pan in starts, carrying the old
        /// and new side.
        /// </summary>
        public event System.EventHandler<DockSideChangeEventArgs> DockSideChangeAnimationHalfwayComplete;
    }
}
