/*
 * Code-behind for a tool window that slides a shortcuts panel in from the screen edge where the
 * taskbar is docked, and slides it out again. Show and Hide set a lock-guarded _shouldHide flag,
 * then run the show or hide step on the dispatcher. The window itself is hidden only once the
 * background slide-out has completed (or at once when animation is off) and _shouldHide is still
 * set. When the panel finishes opening, its gaze is set to the inverse of the global pause
 * setting. Display-area, dock-side and panel-ready events reposition the window through
 * UpdatePanel, which parks both margins off-screen.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Views;
using Tobii.GazeSelection.Tasks.Shortcuts.Model;
using Tobii.GazeSelection.Tasks.Shortcuts.ViewModel;

namespace Tobii.GazeSelection.Tasks.Shortcuts.View
{
    public partial class ShortcutsView
    {
        /// <summary>
        /// The panel travels only 30% of the background's off-screen offset. With a 200-wide
        /// background on the left, the background margin is -200 and the panel margin is -60.
        /// </summary>
        private const double ShortcutsPanelMarginOffsetInPercentage = 0.3;
        private const int ShortcutsPanelOnShowMarginAnimationDurationInMilliseconds = 700;
        private const int ShortcutsPanelOnShowOpacityAnimationDurationInMilliseconds = 400;
        /// <summary>
        /// The panel hide starts 100 ms late and runs 1400 ms, ending around 1500 ms. The
        /// background hide ends at 700 ms, and that is the event that hides the window.
        /// </summary>
        private const int ShortcutsPanelOnHideAnimationDurationInMilliseconds = 1400;
        private const int ShortcutsPanelOnHideAnimationBeginTimeInMilliseconds = 100;
        private const int ShortcutsPanelBackgroundOnShowAnimationDurationInMilliseconds = 300;
        private const int ShortcutsPanelBackgroundOnHideAnimationDurationInMilliseconds = 700;
        private const double ShortcutsPanelOnShowAnimationAccelerationRatio = 0.2;
        private const double ShortcutsPanelOnHideAnimationAccelerationRatio = 0.9;
        private const double ShortcutsPanelBackgroundOnHideAnimationDecelerationRatio = 0.6;

        /// <summary>
        /// Guards _shouldHide, which is written by Show/Hide and read from animation Completed
        /// handlers and dispatcher callbacks.
        /// </summary>
        private readonly object _hideLock;
        /// <summary>
        /// Guards _taskbarDockSide between the settings-changed handler and the readers in
        /// UpdatePanel and CalculateSide.
        /// </summary>
        private readonly object _taskbarDockSideLock;
        private readonly ISettingsStore _settingsStore;

        private ThicknessAnimation _shortcutsPanelOnShowMarginAnimation;
        private ThicknessAnimation _shortcutsPanelBackgroundOnShowAnimation;
        private ThicknessAnimation _shortcutsPanelOnHideAnimation;
        private ThicknessAnimation _shortcutsPanelBackgroundOnHideAnimation;
        private DoubleAnimation _shortcutsPanelOnShowOpacityAnimation;
        /// <summary>
        /// Cleared by Show, so a hide animation that completes after a new Show leaves the window
        /// visible.
        /// </summary>
        private bool _shouldHide;
        /// <summary>
        /// True once the panel has fully opened. It decides whether a global pause change is pushed
        /// to the panel right away.
        /// </summary>
        private bool _isPanelOpen;
        private bool _isGlobalPause;
        private ShortcutsViewModel _viewModel;
        private TaskbarDockSide _taskbarDockSide;
        /// <summary>
        /// Decides which way the hide slide goes. It is recalculated on load and on each animated
        /// show.
        /// </summary>
        private ShortcutsPanelSide _currentShortcutsPanelSide;
        private IDisplayAreaProvider _displayAreaProvider;

        private bool IsGlobalPause
        {
            get { return _isGlobalPause; }
            // A change is applied only when the value differs and the panel is open. Otherwise the
            // value is picked up when the panel next finishes opening.
            set
            {
                if (_isGlobalPause != value)
                {
                    _isGlobalPause = value;
                    if (_isPanelOpen)
                    {
                        SetShortcutsGazeEnabled();
                    }
                }
            }
        }

        public ShortcutsView(ISettingsStore settingsStore)
        {
            Title = "GazeSelectionShortcutsWindow";
            _hideLock = new object();
            _taskbarDockSideLock = new object();

            _settingsStore = settingsStore;
            // Runs before InitializeComponent. Because _isPanelOpen is still false here, the
            // setter does not touch _shortcutsPanel, which does not exist yet.
            IsGlobalPause = _settingsStore.GetValueOrDefault<bool>(GazeSelectionSettings.IsGlobalPause);
            _settingsStore.RegisterSettingsChangedListener<bool>(GazeSelectionSettings.IsGlobalPause, OnIsGlobalPauseChanged);

            // Must run before the Completed subscriptions below, which need the animation objects
            // to exist.
            SetupAnimations();

            Loaded += OnLoaded;
            // Closing is always cancelled, so the window is only ever hidden and reused.
            Closing += (sender, args) => args.Cancel = true;

            // The margin animation (700 ms) outlasts the opacity (400 ms) and background (300 ms)
            // animations, so its completion marks the end of opening.
            _shortcutsPanelOnShowMarginAnimation.Completed += (sender, args) =>
            {
                _isPanelOpen = true;
                SetShortcutsGazeEnabled();
            };

            // If Show ran after Hide, _shouldHide is false and the completion is ignored. The
            // display-change relocation also reaches this handler with _shouldHide false.
            _shortcutsPanelBackgroundOnHideAnimation.Completed += (sender, args) =>
            {
                lock (_hideLock)
                {
                    if (!_shouldHide)
                    {
                        return;
                    }
                }

                // The window is hidden only if the background ended fully off-screen. For example,
                // a width of 200 with a margin of -200 or 200 qualifies.
                if (Math.Abs(_shortcutsPanelBackground.Margin.Left) == _shortcutsPanelBackground.ActualWidth)
                {
                    base.Hide();
                }

                _isPanelOpen = false;
            };

            InitializeComponent();
        }

        /// <summary>
        /// Clears _shouldHide before showing, so any pending hide completion will not hide the
        /// window again.
        /// </summary>
        public new void Show()
        {
            lock (_hideLock)
            {
                _shouldHide = false;
            }
            base.Show();
            ShowShortcutsPanel();
        }

        /// <summary>
        /// Does not hide the window at once. It starts the slide-out, and the window is hidden when
        /// that finishes.
        /// </summary>
        public new void Hide()
        {
            lock (_hideLock)
            {
                _shouldHide = true;
            }
            HideShortcutsPanel();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Window setup calls that need the native window, which exists once the window is
            // loaded.
            this.SetAsToolWindow();
            this.PreventFocus();
            this.ExcludeFromAeroPeek();

            // Requires DataContext to be a ShortcutsViewModel with a DisplayAreaProvider. A null
            // context throws InvalidOperationException, and another type fails at the cast.
            _viewModel = (ShortcutsViewModel)DataContext;
            if (_viewModel == null)
            {
                throw new InvalidOperationException("The DataContext must be set to an instance of ShortcutsViewModel!");
            }

            _displayAreaProvider = _viewModel.DisplayAreaProvider;

            if (_displayAreaProvider == null)
            {
                throw new InvalidOperationException("The DisplayAreaProvider must not be null!");
            }

            _taskbarDockSide = SettingsStore.Instance.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide);
            _currentShortcutsPanelSide = CalculateSide();

            // The first layout parks the panel off-screen. Subscriptions are added only after this
            // initial positioning.
            UpdatePanel();

            SettingsStore.Instance.RegisterSettingsChangedListener<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide, OnTaskbarDockSideChanged);
            _displayAreaProvider.DisplayAreaChanged += (o, args) => OnDisplayChanged();
            _shortcutsPanel.PanelReady += OnPanelReady;
        }

        private void ShowShortcutsPanel()
        {
            // Inside the dispatcher call, the step aborts if Hide was requested in the meantime or
            // if the window is not visible.
            SetTopmost();

            Dispatcher.Invoke(() =>
            {
                lock (_hideLock)
                {
                    if (_shouldHide)
                    {
                        return;
                    }
                }

                if (!IsVisible)
                {
                    return;
                }

                if (_settingsStore.GetValueOrDefault<bool>(GazeSelectionSettings.ShowShortcutsPanelAnimation))
                {
                    // The show margin animations have no From value, so they start from wherever
                    // UpdatePanel or the last hide left the margins. Opacity always restarts at 0.
                    _currentShortcutsPanelSide = CalculateSide();
                    _shortcutsPanelBackground.BeginAnimation(MarginProperty, _shortcutsPanelBackgroundOnShowAnimation);
                    _shortcutsPanel.BeginAnimation(MarginProperty, _shortcutsPanelOnShowMarginAnimation);
                    _shortcutsPanel.BeginAnimation(OpacityProperty, _shortcutsPanelOnShowOpacityAnimation);
                }
                else
                {
                    // Without animation, the margins snap to 0 and the panel is marked open
                    // immediately, matching what the show Completed handler does.
                    _shortcutsPanelBackground.Margin = new Thickness(0);
                    _shortcutsPanel.Margin = new Thickness(0);
                    _shortcutsPanel.Opacity = 1;

                    _isPanelOpen = true;
                    SetShortcutsGazeEnabled();
                }
            });
        }

        private void HideShortcutsPanel()
        {
            Dispatcher.Invoke(() =>
            {
                if (!IsVisible)
                {
                    return;
                }

                // Left side: the margin goes negative and slides out to the left. Right side: it
                // goes positive and slides out to the right. For example, with a width of 200 the
                // value is -200 or 200.
                var marginValue = _currentShortcutsPanelSide == ShortcutsPanelSide.Left
                    ? -_shortcutsPanelBackground.ActualWidth
                    : _shortcutsPanelBackground.ActualWidth;

                if (_settingsStore.GetValueOrDefault<bool>(GazeSelectionSettings.ShowShortcutsPanelAnimation))
                {
                    _shortcutsPanel.DisableGaze();
                    // The To values are set on every hide because the side and the background
                    // width can change between hides.
                    _shortcutsPanelBackgroundOnHideAnimation.To = new Thickness(marginValue, 0, 0, 0);
                    _shortcutsPanelOnHideAnimation.To = new Thickness(marginValue*ShortcutsPanelMarginOffsetInPercentage, 0, 0, 0);
                    _shortcutsPanelBackground.BeginAnimation(MarginProperty, _shortcutsPanelBackgroundOnHideAnimation);
                    _shortcutsPanel.BeginAnimation(MarginProperty, _shortcutsPanelOnHideAnimation);
                }
                else
                {
                    // Without animation, both margins go to the full offset rather than 30%. The
                    // window is hidden only if a Hide is still pending.
                    _shortcutsPanelBackground.Margin = new Thickness(marginValue, 0, 0, 0);
                    _shortcutsPanel.Margin = new Thickness(marginValue, 0, 0, 0);
                    _isPanelOpen = false;
                    lock (_hideLock)
                    {
                        if (_shouldHide)
                        {
                            base.Hide();
                        }
                    }
                }
            });
        }

        private void UpdatePanel()
        {
            Dispatcher.Invoke(
                () =>
                {
                    // The grid is hidden while the window is resized and moved, then shown again
                    // once the margins are reset.
                    _shortcutsGrid.Visibility = Visibility.Hidden;

                    Top = _displayAreaProvider.DiuTop;
                    Height = _displayAreaProvider.DiuHeight;
                    Width = _shortcutsPanelBackground.Width;

                    lock (_taskbarDockSideLock)
                    {
                        var marginOffset = 0d;
                        // Right dock: Left is display right minus window width. For example,
                        // DiuLeft 0, DiuWidth 1920 and Width 200 give Left 1720. Any other dock
                        // value keeps Left unchanged with a 0 offset.
                        if (_taskbarDockSide == TaskbarDockSide.Right)
                        {
                            Left = _displayAreaProvider.DiuLeft + _displayAreaProvider.DiuWidth - Width;
                            marginOffset = _shortcutsPanelBackground.ActualWidth;
                        }
                        else if (_taskbarDockSide == TaskbarDockSide.Left)
                        {
                            Left = _displayAreaProvider.DiuLeft;
                            marginOffset = -_shortcutsPanelBackground.ActualWidth;
                        }

                        // Passing null removes the running animations, so the local margin and
                        // opacity values set next take effect.
                        _shortcutsPanelBackground.BeginAnimation(MarginProperty, null);
                        _shortcutsPanel.BeginAnimation(MarginProperty, null);
                        _shortcutsPanel.BeginAnimation(OpacityProperty, null);

                        // Leaves the panel parked off-screen. A caller must run ShowShortcutsPanel
                        // to bring it back.
                        _shortcutsPanelBackground.Margin = new Thickness(marginOffset, 0, 0, 0);
                        _shortcutsPanel.Margin = new Thickness(marginOffset * ShortcutsPanelMarginOffsetInPercentage, 0, 0, 0);
                    }


                    _shortcutsGrid.Visibility = Visibility.Visible;
                }
            );
        }

        private void OnTaskbarDockSideChanged(object sender, SettingsChangedEventArgs<TaskbarDockSide> settingsChangedEventArgs)
        {
            // Only the field is updated here. Position changes on the next UpdatePanel, and the
            // slide side changes on the next load or animated show.
            lock (_taskbarDockSideLock)
            {
                _taskbarDockSide = SettingsStore.Instance.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide);
            }
        }

        private void OnPanelReady(object sender, EventArgs e)
        {
            // Visibility is read before UpdatePanel parks the panel, so a visible window gets its
            // panel shown again.
            var windowIsVisible = CheckIfWindowIsVisible();
            UpdatePanel();
            if (windowIsVisible)
            {
                ShowShortcutsPanel();
            }
        }

        private void OnDisplayChanged()
        {
            // A hidden window is only relocated. A visible one is relocated and re-shown, either
            // immediately or after an animated slide-out.
            if (CheckIfWindowIsVisible())
            {
                if (!_settingsStore.GetValueOrDefault<bool>(GazeSelectionSettings.ShowShortcutsPanelAnimation))
                {
                    UpdatePanel();
                    ShowShortcutsPanel();
                    return;
                }

                // Relocating waits until the slide-out finishes; the handler removes itself after
                // one run. When animation is off, the panel is relocated and shown again at once.
                _shortcutsPanelBackgroundOnHideAnimation.Completed += OnHideDueToDisplayChanges;
                HideShortcutsPanel();
            }
            else
            {
                UpdatePanel();
            }
        }

        /// <summary>
        /// Unsubscribes first, so the relocation runs once per display change.
        /// </summary>
        private void OnHideDueToDisplayChanges(object sender, EventArgs eventArgs)
        {
            _shortcutsPanelBackgroundOnHideAnimation.Completed -= OnHideDueToDisplayChanges;
            UpdatePanel();
            ShowShortcutsPanel();
        }

        private void SetupAnimations()
        {
            // One CircleEase is shared by every animation. The hide animations get no To value
            // here; HideShortcutsPanel sets it on each hide.
            var circleEaseAnimation = new CircleEase { EasingMode = EasingMode.EaseOut };

            _shortcutsPanelOnShowMarginAnimation = new ThicknessAnimation
            {
                Duration = new Duration(TimeSpan.FromMilliseconds(ShortcutsPanelOnShowMarginAnimationDurationInMilliseconds)),
                AccelerationRatio = ShortcutsPanelOnShowAnimationAccelerationRatio,
                To = new Thickness(0),
                EasingFunction = circleEaseAnimation
            };

            _shortcutsPanelOnShowOpacityAnimation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = new Duration(TimeSpan.FromMilliseconds(ShortcutsPanelOnShowOpacityAnimationDurationInMilliseconds))
            };

            _shortcutsPanelBackgroundOnShowAnimation = new ThicknessAnimation
            {
                Duration = new Duration(TimeSpan.FromMilliseconds(ShortcutsPanelBackgroundOnShowAnimationDurationInMilliseconds)),
                To = new Thickness(0),
                EasingFunction = circleEaseAnimation
            };

            _shortcutsPanelOnHideAnimation = new ThicknessAnimation
            {
                BeginTime = TimeSpan.FromMilliseconds(ShortcutsPanelOnHideAnimationBeginTimeInMilliseconds),
                AccelerationRatio = ShortcutsPanelOnHideAnimationAccelerationRatio,
                Duration = new Duration(TimeSpan.FromMilliseconds(ShortcutsPanelOnHideAnimationDurationInMilliseconds)),
                EasingFunction = circleEaseAnimation
            };

            _shortcutsPanelBackgroundOnHideAnimation = new ThicknessAnimation
            {
                DecelerationRatio = ShortcutsPanelBackgroundOnHideAnimationDecelerationRatio,
                Duration = new Duration(TimeSpan.FromMilliseconds(ShortcutsPanelBackgroundOnHideAnimationDurationInMilliseconds)),
                EasingFunction = circleEaseAnimation
            };
        }

        private ShortcutsPanelSide CalculateSide()
        {
            // Any dock side other than Left maps to the right side.
            lock (_taskbarDockSideLock)
            {
                return _taskbarDockSide == TaskbarDockSide.Left ? ShortcutsPanelSide.Left : ShortcutsPanelSide.Right;
            }
        }

        private bool CheckIfWindowIsVisible()
        {
            // IsVisible is read synchronously on the dispatcher thread, so this can be called from
            // display-area or panel events.
            var isVisible = false;
            Dispatcher.Invoke(() => isVisible = IsVisible);
            return isVisible;
        }

        /// <summary>
        /// Forwards an activated shortcut to the view model for execution.
        /// </summary>
        private void OnShortcutExecuted(object sender, ShortcutActivatedEventArgs eventArgs)
        {
            _viewModel.ExecuteShortcut(eventArgs.Shortcut);
        }

        private void OnIsGlobalPauseChanged(object sender, SettingsChangedEventArgs<bool> args)
        {
            // Goes through the property, so the panel changes only if the value differs and the
            // panel is open.
            IsGlobalPause = args.NewValue;
        }

        private void SetShortcutsGazeEnabled()
        {
            // Gaze is on exactly when global pause is off, and is set on the dispatcher thread.
            Dispatcher.Invoke(() => { return _shortcutsPanel.GazeEnabled = !IsGlobalPause; });
        }
    }
}
