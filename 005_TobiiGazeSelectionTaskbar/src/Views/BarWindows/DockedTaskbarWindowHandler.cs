/*
 * Keeps a docked taskbar window and a companion ghost bar window positioned together at one screen
 * edge. The constructor reads the width setting, creates a 1-wide ghost window and listens to its
 * app-bar, color-set and size events. When the docked window loads, it adds handlers for
 * dock-side, visibility and display-area events. Most of these handlers run the same sequence:
 * move the ghost to the dock side, schedule a delayed layout of the docked window, then push dock
 * side and width to the ghost bar. The shared flags for covering the taskbar and desktop
 * fullscreen mode decide whether the docked window spans the full display height or only the work
 * area.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading.Tasks;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Win8;
using ZalreRia.SharedComponents.Extensions;

namespace Tobii.GazeSelection.Taskbar.Views.BarWindows
{
    public class DockedTaskbarWindowHandler : DockWindowHandler
    {
        /// <summary>
        /// Every position and size update waits this many milliseconds, then runs on the window's
        /// dispatcher.
        /// </summary>
        private const int WindowSizeChangedGracePeriodInMs = 200;
        private readonly DockedTaskbarWindow _taskbarWindow;
        private readonly GhostDockWindowHandler _ghostWindowHandler;

        /// <summary>
        /// Taskbar width from the TaskbarWidth setting, kept current by its change listener;
        /// applied to both the docked window and the ghost bar.
        /// </summary>
        private int _width;
        /// <summary>
        /// Copied from the window's CoverWindowsTaskbarChanged event. When true and the bar is on
        /// the desktop, the docked window spans the full display height.
        /// </summary>
        private bool _coverWindowsTaskbar;
        /// <summary>
        /// True between a counted FullScreenAppOpened and the next FullScreenAppClosed. While it is
        /// set, UpdateGhostBar leaves the ghost bar untouched and the layout forces covering the
        /// taskbar.
        /// </summary>
        private bool _desktopFullscreenModeActive;

        // Since the way the DockedBarWindow and GhostBarWindow interact
        // regarding fullscreen events, this keeps track of the case when
        // we enter fullscreen
        private bool _firstTimeEnteringFullscreen = true;

        public DockedTaskbarWindowHandler(DockedTaskbarWindow taskbarWindow, IDisplayAreaProvider displayAreaProvider, ISettingsStore settingsStore)
            : base(displayAreaProvider)
        {
            // Only ghost-window events are wired here; the docked window's own events are wired in
            // CreateDockedWindowOverride and WindowLoaded.
            _taskbarWindow = taskbarWindow;
            _width = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.TaskbarWidth);
            settingsStore.RegisterSettingsChangedListener<int>(GazeSelectionSettings.TaskbarWidth, TaskbarWidthSettingChanged);

            var ghostWindow = new GhostBarWindow();
            _ghostWindowHandler = new GhostDockWindowHandler(ghostWindow, displayAreaProvider);

            //Will be really thin, but be set at the correct height and position. 
            _ghostWindowHandler.Window.Width = 1;
            _ghostWindowHandler.Window.Show();

            // Each ghost event ends in a re-layout of the docked window, so the ghost's app-bar
            // state drives where the docked window goes.
            _ghostWindowHandler.AppBarMessageReceived += GhostWindowHandlerOnAppBarMessageReceived;
            _ghostWindowHandler.ImmersiveColorSetChanged += GhostWindowHandlerOnImmersiveColorSetChanged;
            _ghostWindowHandler.GhostDockWindowSizeChanged += GhostWindowHandlerOnGhostDockWindowSizeChanged;
        }

        public override IList<Window> Windows()
        {
            // Appends the ghost window to the base list, so callers that handle all windows reach
            // it too.
            return new List<Window>(base.Windows()) { _ghostWindowHandler.Window };
        }

        public override void Close()
        {
            // The ghost window is closed first, then the docked window through the base class.
            _ghostWindowHandler.Close();
            base.Close();
        }

        protected internal override DockedWindow CreateDockedWindowOverride()
        {
            // Lifecycle events are hooked on the supplied window before it is handed to the base.
            // The dock-side, visibility and display-area handlers are attached later in
            // WindowLoaded and detached in WindowUnloaded.
            _taskbarWindow.Loaded += WindowLoaded;
            _taskbarWindow.Unloaded += WindowUnloaded;
            _taskbarWindow.SourceInitialized += WindowSourceInitialized;
            _taskbarWindow.Activated += WindowActivated;

            _taskbarWindow.CoverWindowsTaskbarChanged += WindowOnCoverWindowsTaskbarChanged;
            return _taskbarWindow;
        }

        private bool IsTaskbarOnDesktop()
        {
            var nonZeroValue = 3; // Arbitrary positive non-zero value on the width of the ghost window because it can vary

            // The taskbar counts as on the desktop when the ghost's left edge is within 1 unit of
            // the docked window's and the ghost is wider than 4. So the 1-wide ghost set in the
            // constructor reads as off; ghost Left 0, Width 60 and window Left 0.4 gives true.
            return Math.Abs(_ghostWindowHandler.Window.Left - Window.Left) < 1 && _ghostWindowHandler.Window.Width > nonZeroValue + 1;
        }

        private void GhostWindowHandlerOnAppBarMessageReceived(object sender, AppBarMessageEventArgs eventArgs)
        {
            // Other app-bar messages skip the flag changes but still trigger the full re-layout
            // below.
            switch (eventArgs.Message)
            {
                case AppBarMessageType.FullScreenAppOpened:
                    // The first FullScreenAppOpened is ignored and only clears the flag, so
                    // fullscreen mode turns on from the second such message onward.
                    if (!_firstTimeEnteringFullscreen)
                    {
                        _desktopFullscreenModeActive = true;
                    }
                    else
                    {
                        _firstTimeEnteringFullscreen = false;
                    }
                    break;
                case AppBarMessageType.FullScreenAppClosed:
                    // Closing clears the mode however many opened messages came before.
                    // _firstTimeEnteringFullscreen is not reset, so any later FullScreenAppOpened
                    // turns the mode on at once.
                    _desktopFullscreenModeActive = false;
                    break;
            }
            
            // Same three steps as the other handlers: move the ghost to the dock side, schedule
            // the delayed docked-window layout, then update the ghost bar.
            _ghostWindowHandler.UpdatePositionToMatchDockSide();
            UpdatePositionAndSize(WindowSizeChangedGracePeriodInMs);
            UpdateGhostBar();
        }

        private void GhostWindowHandlerOnImmersiveColorSetChanged(object sender, EventArgs e)
        {
            // Forwards the ghost window's color-set notification to the docked window as a
            // refresh.
            Window.Refresh(false);
        }

        private void GhostWindowHandlerOnGhostDockWindowSizeChanged(object sender, EventArgs eventArgs)
        {
            // A ghost size change re-lays out only the docked window; the ghost bar is not updated
            // again.
            UpdatePositionAndSize(WindowSizeChangedGracePeriodInMs);
        }

        private void WindowActivated(object sender, EventArgs e)
        {
            // Topmost is set again on every activation.
            Window.Topmost = true;
        }

        private void WindowSourceInitialized(object sender, EventArgs e)
        {
            // Done at SourceInitialized, the first point where the window has a native handle.
            Window.ExcludeFromAeroPeek();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // These subscriptions are paired one-for-one with the removals in WindowUnloaded.
            _taskbarWindow.DockSideChangeAnimationHalfwayComplete += WindowOnDockSideChangeAnimationHalfwayComplete;
            Window.DockSideChanged += WindowOnDockSideChanged;
            Window.VisibilityChanged += WindowOnVisibilityChanged;
            DisplayAreaProvider.DisplayAreaChanged += DisplayAreaProviderOnDisplayAreaChanged;

            // Shown before the layout steps so UpdateGhostBar's IsVisible check takes the branch
            // that shows the ghost bar.
            Window.Show();
            _ghostWindowHandler.UpdatePositionToMatchDockSide();
            UpdatePositionAndSize(WindowSizeChangedGracePeriodInMs);
            UpdateGhostBar();
        }

        private void WindowUnloaded(object sender, RoutedEventArgs e)
        {
            _taskbarWindow.DockSideChangeAnimationHalfwayComplete -= WindowOnDockSideChangeAnimationHalfwayComplete;
            Window.DockSideChanged -= WindowOnDockSideChanged;
            Window.VisibilityChanged -= WindowOnVisibilityChanged;
            DisplayAreaProvider.DisplayAreaChanged -= DisplayAreaProviderOnDisplayAreaChanged;
        }

        private void WindowOnVisibilityChanged(object sender, VisibilityChangeEventArgs e)
        {
            _ghostWindowHandler.UpdatePositionToMatchDockSide();
            UpdatePositionAndSize(WindowSizeChangedGracePeriodInMs);
            UpdateGhostBar();
        }

        private void WindowOnCoverWindowsTaskbarChanged(object sender, CoverWindowsTaskbarChangedEventArgs coverWindowsTaskbarChangedEventArgs)
        {
            // Records the flag and re-lays out; unlike the other handlers, it does not update the
            // ghost bar.
            _coverWindowsTaskbar = coverWindowsTaskbarChangedEventArgs.CoverWindowsTaskbar;
            _ghostWindowHandler.UpdatePositionToMatchDockSide();
            UpdatePositionAndSize(WindowSizeChangedGracePeriodInMs);
        }

        private void WindowOnDockSideChangeAnimationHalfwayComplete(object sender, DockSideChangeEventArgs e)
        {
            _ghostWindowHandler.UpdatePositionToMatchDockSide();
            UpdatePositionAndSize(WindowSizeChangedGracePeriodInMs);
            UpdateGhostBar();
        }

        private void WindowOnDockSideChanged(object sender, DockSideChangeEventArgs dockSideChangeEventArgs)
        {
            _ghostWindowHandler.UpdatePositionToMatchDockSide();
            UpdatePositionAndSize(WindowSizeChangedGracePeriodInMs);
            UpdateGhostBar();
        }

        private void DisplayAreaProviderOnDisplayAreaChanged(object sender, DisplayAreaChangedEventArgs e)
        {
            _ghostWindowHandler.UpdatePositionToMatchDockSide();
            UpdatePositionAndSize(WindowSizeChangedGracePeriodInMs);
            UpdateGhostBar();
        }

        private void TaskbarWidthSettingChanged(object sender, SettingsChangedEventArgs<int> e)
        {
            // The new width reaches the docked window after the delay and the ghost bar right
            // away.
            _width = e.NewValue;
            UpdatePositionAndSize(WindowSizeChangedGracePeriodInMs);
            UpdateGhostBar();
        }

        private void UpdateGhostBar()
        {
            // While desktop fullscreen mode is on, the ghost keeps its last dock side and width
            // and is neither shown nor hidden.
            if (_desktopFullscreenModeActive)
            {
                return;
            }

            if (Window.IsVisible)
            {
                _ghostWindowHandler.SetDockSide(Window.DockSide);
                _ghostWindowHandler.SetBarWidth(_width);
                _ghostWindowHandler.ApplyUpdatesAndShowBar();
            }
            else
            {
                // If the docked window is not visible, we should hide the ghost bar window.
                _ghostWindowHandler.HideBar();
            }
        }

        private void UpdatePositionAndSize(int delay = WindowSizeChangedGracePeriodInMs)
        {
            // Each call starts its own timer, so rapid events queue several layouts, each reading
            // current state when it runs. The continuation runs off the UI thread, so window
            // properties are touched through the dispatcher.
            Task.Delay(delay)
                .ContinueWith(task => Window.Dispatcher.Invoke(() =>
                {
                    // The right-side position uses _width, the same width that is
                    // applied on the next line.
                    var side = Window.DockSide == TaskbarDockSide.Left
                                   ? DisplayAreaProvider.DiuLeft
                                   : DisplayAreaProvider.DiuLeft + DisplayAreaProvider.DiuWidth - _width;

                    Window.Width = _width;
                    // With a display left of 0, width 1920 and _width 80, docking right gives Left
                    // 1840 and docking left gives Left 0.
                    Window.Left = side;

                    var pixelBounds = DisplayAreaProvider.PixelBounds;
                    // Both checks use this display's pixel bounds; they matter only in the Windows
                    // 8.1 clause below.
                    bool isImmersiveLauncherStartScreenVisibleOnScreen = MetroHelper.Instance.IsImmersiveLauncherVisibleOnScreen(pixelBounds);
                    bool isMetroAppVisibleOnScreen = MetroHelper.Instance.IsMetroAppVisibleOnScreen(pixelBounds);

                    // Covering is forced by the user flag, by fullscreen mode, and always on
                    // Windows 8.0. On 8.1 it is forced only while the start screen or a Metro app
                    // is visible on this display. Because && binds tighter than ||, the 8.1 clause
                    // groups as written.
                    var coverTaskbar = _coverWindowsTaskbar ||
                                       _desktopFullscreenModeActive ||
                                       Environment.OSVersion.IsWindows80() ||
                                       Environment.OSVersion.IsWindows81() && (isImmersiveLauncherStartScreenVisibleOnScreen | isMetroAppVisibleOnScreen);

                    // The non-short-circuit & still calls IsTaskbarOnDesktop when coverTaskbar is
                    // false; the result equals &&. Full display height is used only when both are
                    // true; otherwise the window fits the work area, which excludes the Windows
                    // taskbar.
                    if (IsTaskbarOnDesktop() & coverTaskbar)
                    {
                        Window.Top = DisplayAreaProvider.DiuTop;
                        Window.Height = DisplayAreaProvider.DiuHeight;
                    }
                    else
                    {
                        Window.Top = DisplayAreaProvider.DiuWorkArea.Top;
                        Window.Height = DisplayAreaProvider.DiuWorkArea.Height;
                    }
                }));
        }
    }
}
