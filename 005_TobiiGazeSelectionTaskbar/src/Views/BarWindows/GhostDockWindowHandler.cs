/*
 * Drives a ghost DockedWindow that is registered as a Windows application bar, so the system
 * reserves screen space on the left or right edge. The window passed in is wired up when Window is
 * first read. Loading registers the bar and subscribes to size and visibility changes, and
 * unloading undoes both. Callers set the width and side, then ApplyUpdatesAndShowBar applies them,
 * and each later visibility, size or side change recomputes Left and the reserved width through
 * NativeMethods. A window hook forwards app bar notifications, immersive color set changes and
 * position changes.
 */
namespace Tobii.GazeSelection.Taskbar.Views.BarWindows
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;
    using Common;
    using Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.Win8;
    using ZalreRia.SharedComponents.Extensions;
    using ZalreRia.SharedComponents.Logging;

    public class GhostDockWindowHandler : DockWindowHandler
    {
        /// <summary>
        /// Width reserved while the window is not visible, used in place of _diuWidth.
        /// </summary>
        public const int HiddenTaskbarWidth = 1;
        private const int WM_WININICHANGE = 0x001A;
        private const int WM_WINDOWPOSCHANGED = 0x0047;
        private const int ABN_POSCHANGED = 1;
        private const int ABN_FULLSCREENAPP = 2;
        private readonly DockedWindow _window;
        /// <summary>
        /// Callback message id returned by RegisterBar. A value of 0 means registration failed, and
        /// WndProc matches app bar notifications against this id.
        /// </summary>
        private int _messageId;
        /// <summary>
        /// Last visibility seen; it decides whether _diuWidth or HiddenTaskbarWidth is reserved.
        /// </summary>
        private bool _isVisible;
        private double _diuWidth;
        private TaskbarDockSide _taskbarDockSide;
        /// <summary>
        /// Size at the last GhostDockWindowSizeChanged event, compared in whole units.
        /// </summary>
        private Size _currentSize;

        public GhostDockWindowHandler(DockedWindow window, IDisplayAreaProvider displayAreaProvider)
            : base(displayAreaProvider)
        {
            _window = window;
            _currentSize = new Size(_window.Width, _window.Height);
        }

        public event EventHandler<AppBarMessageEventArgs> AppBarMessageReceived;
        public event EventHandler<EventArgs> ImmersiveColorSetChanged;
        public event EventHandler<EventArgs> GhostDockWindowSizeChanged;

        public void SetBarWidth(double width)
        {
            // Only stored here; ApplyUpdatesAndShowBar and UpdatePositionToMatchDockSide read it.
            _diuWidth = width;
        }

        public void SetDockSide(TaskbarDockSide taskbarDockSide)
        {
            if (Window.DockSide != taskbarDockSide)
            {
                // Removing before adding leaves at most one subscription however often this is
                // called. The side itself takes effect only in ApplyUpdatesAndShowBar.
                Window.DockSideChanged -= WindowDockSideChanged;
                Window.DockSideChanged += WindowDockSideChanged;
            }

            _taskbarDockSide = taskbarDockSide;
        }

        public void ApplyUpdatesAndShowBar()
        {
            if (!Window.IsVisible)
            {
                // Avoid unnecessary updates and unwanted movements by getting rid of the event handler, 
                // since we want to avoid unecessary dock repositioning at this point (see further below).
                Window.DockSideChanged -= WindowDockSideChanged;

                // We don't want to show it animated, because the ghost bar sends async messages back to the Diu
                // We need to change the dock side, so that we do not get build-in animations
                Window.SetDockSide(_taskbarDockSide);

                // Once the window becomes visible, WindowIsVisibleChanged repositions it, so the
                // side handler is not needed here.
                Window.ShowDockWindow();
                return;
            }

            if (Math.Abs(Window.Width - _diuWidth) > 0.1)
            {
                // Avoid unnecessary updates and unwanted movements by getting rid of the event handler, 
                // since we want to avoid unecessary dock repositioning at this point (see further below).
                Window.DockSideChanged -= WindowDockSideChanged;

                // We don't want to show it animated, because the ghost bar sends async messages back to the Diu
                // We need to change the dock side, so that we do not get build-in animations
                Window.SetDockSide(_taskbarDockSide);
                // A width change beyond 0.1 raises SizeChanged, and WindowSizeChanged then does
                // the repositioning.
                Window.Width = _diuWidth;
            }
            else
            {
                // If SetDockSide attached the handler, it repositions once the window's side has
                // changed.
                Window.SetDockSide(_taskbarDockSide);
            }
        }

        public void HideBar()
        {
            Window.HideDockWindow(false);
        }

        public void RegisterBar()
        {
            Log.Info("Registering bar.");
            // Called from Loaded, so the window passed to RegisterBar is already loaded.
            _messageId = NativeMethods.RegisterBar(Window);
            if (_messageId == 0)
            {
                throw new InvalidOperationException("Could not initialize application bar");
            }

            UpdatePositionToMatchDockSide();
        }

        public void UnregisterBar()
        {
            Log.Info("Unregistering bar.");
            NativeMethods.UnregisterBar(Window);
            Window.InvalidateVisual();
        }

        public void UpdatePositionToMatchDockSide()
        {
            NativeMethods.ABEdge abEdge;

            if (Window.DockSide == TaskbarDockSide.Left)
            {
                abEdge = NativeMethods.ABEdge.ABE_LEFT;
                Window.Left = DisplayAreaProvider.DiuLeft;
            }
            else
            {
                abEdge = NativeMethods.ABEdge.ABE_RIGHT;
                // Right edge. For example, DiuLeft 0, DiuWidth 1920 and window width 80 give Left
                // 1840.
                Window.Left = DisplayAreaProvider.DiuLeft + DisplayAreaProvider.DiuWidth - Window.Width;
            }

            double width = _isVisible ? _diuWidth : HiddenTaskbarWidth;

            // The position is set only when the query accepts it; otherwise the bar is hidden.
            if (NativeMethods.ABQueryXPos(Window, DisplayAreaProvider, abEdge, width))
            {
                NativeMethods.ABSetPos(Window, DisplayAreaProvider, abEdge, width);
            }
            else
            {
                HideBar();
            }

            // Sent whether or not the query succeeded.
            NativeMethods.SendChangedPositionMessage(Window);
        }

        public override void Close()
        {
            UnregisterBar();
        }

        protected internal override DockedWindow CreateDockedWindowOverride()
        {
            // The handlers are attached before the window is returned, so they are in place when
            // it later loads and shows.
            _window.Loaded += WindowLoaded;
            _window.Unloaded += WindowUnloaded;
            _window.SourceInitialized += WindowSourceInitialized;
            return _window;
        }

        private void WindowSourceInitialized(object sender, EventArgs e)
        {
            var source = PresentationSource.FromVisual(Window) as HwndSource;
            if (source != null)
            {
                source.AddHook(WndProc);
            }
            else
            {
                Log.Error("Could not add handler for Windows messages to application bar window.");
            }
            Window.ExcludeFromAeroPeek();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Taken before registering so the first reservation uses the bar's real width, and the
            // first visibility change event compares against the real state.
            _isVisible = Window.IsVisible;

            RegisterBar();

            Window.SizeChanged += WindowSizeChanged;
            Window.IsVisibleChanged += WindowIsVisibleChanged;
        }

        private void WindowUnloaded(object sender, RoutedEventArgs e)
        {
            // Also drops the one-shot side handler in case a side change left it attached.
            Window.DockSideChanged -= WindowDockSideChanged;

            Window.IsVisibleChanged -= WindowIsVisibleChanged;
            Window.SizeChanged -= WindowSizeChanged;
            UnregisterBar();

            // Stays false while the bar is unregistered; the next Loaded reads the real value
            // again.
            _isVisible = false;
        }

        private void WindowIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isVisible = (bool)e.NewValue;

            // Only a real change repositions, so a repeated value is ignored.
            if (_isVisible == isVisible)
            {
                return;
            }

            _isVisible = isVisible;
            UpdatePositionToMatchDockSide();
        }

        private void WindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Unsubscribed during the repositioning so that size changes it causes do not
            // re-enter, then resubscribed at the end.
            Window.SizeChanged -= WindowSizeChanged;
            UpdatePositionToMatchDockSide();
            // we only want to fire the event on actual size changes not all the attempts before the size actually changes as well
            if ((int) Window.Width != (int) this._currentSize.Width ||
                (int) Window.Height != (int) this._currentSize.Height)
            {
                // Reached only when the whole-unit part changes, for example width 80.9 to 81.2,
                // but not 80.4 to 80.9.
                _currentSize = new Size(Window.Width, Window.Height);
                if (GhostDockWindowSizeChanged != null)
                {
                    GhostDockWindowSizeChanged(this, new EventArgs());
                }
            }
            Window.SizeChanged += WindowSizeChanged;

        }

        private void WindowDockSideChanged(object sender, DockSideChangeEventArgs e)
        {
            // One-shot: the handler removes itself, and each SetDockSide that changes the side
            // attaches it again.
            Window.DockSideChanged -= WindowDockSideChanged;
            UpdatePositionToMatchDockSide();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr winParam, IntPtr param, ref bool handled)
        {
            if (msg == WM_WINDOWPOSCHANGED)
            {
                // Every move of the window is passed on through SendChangedPositionMessage.
                NativeMethods.SendChangedPositionMessage(Window);
            }
            else if (msg == WM_WININICHANGE)
            {
                // The param holds the setting name. Only an immersive color set change is handled,
                // and the mapper refreshes before subscribers are told.
                if (Marshal.PtrToStringAuto(param) == "ImmersiveColorSet")
                {
                    ImmersiveColorMapper.Instance.OnColorSetChanged();
                    if (ImmersiveColorSetChanged != null) ImmersiveColorSetChanged(this, new EventArgs());
                }
            }
            else if (msg == _messageId)
            {
                // wParam carries the notification code; codes other than these two are ignored.
                switch (winParam.ToInt32())
                {
                    case ABN_POSCHANGED:
                        OnAppbarMessageReceived(AppBarMessageType.PosChanged);
                        break;
                    case ABN_FULLSCREENAPP:
                        // A nonzero param means a full-screen app opened, and zero means one
                        // closed.
                        OnAppbarMessageReceived(param != IntPtr.Zero ? AppBarMessageType.FullScreenAppOpened : AppBarMessageType.FullScreenAppClosed);
                        break;
                }

            }

            // handled stays false, so WPF also sees every message.
            return IntPtr.Zero;
        }

        private void OnAppbarMessageReceived(AppBarMessageType appBarMessageType)
        {
            var handler = AppBarMessageReceived;
            if (handler != null)
            {
                handler(this, new AppBarMessageEventArgs(appBarMessageType));
            }
        }
    }
}
