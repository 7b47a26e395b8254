/*
 * Tracks whether the immersive launcher, a full-screen app or the desktop is showing on a monitor,
 * using the native IAppVisibility COM object. The constructor creates that object and registers an
 * AppVisibilityEvents callback with Advise. The callback's launcher and app-visibility
 * notifications are turned into ModeChanged events, and Dispose calls Unadvise with the stored
 * cookie. Queries such as GetMonitorMode ask the COM object directly and combine the answers with
 * window lookups by class name. ModeChanged and ErrorOccurred are raised on the WPF dispatcher: at
 * once when already on its thread, and queued otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Forms;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Logging;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.Common.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.Win8
{
    public class MetroHelperBase : DisposableBase, IMetroHelper
    {
        private const string LauncherClassName = "immersiveLauncher";
        private const string ImmersiveBackgroundClassName = "ImmersiveBackgroundWindow";
        private const string ImmersiveBackgroundWindowTitle = "Immersive Background";

        /// <summary>
        /// The COM object is created in the constructor; every visibility query and the
        /// Advise/Unadvise pair go through it.
        /// </summary>
        private readonly NativeMethods.IAppVisibility _appVisibility;
        private readonly AppVisibilityEvents _visibilityCallback;
        /// <summary>
        /// This cookie is returned by Advise and is what Unadvise needs in Dispose to detach the
        /// callback.
        /// </summary>
        private readonly int _pdwCookie;

        protected MetroHelperBase()
        {
            _visibilityCallback = new AppVisibilityEvents();
            var type = Type.GetTypeFromCLSID(new Guid("7E5FE3D9-985F-4908-91F9-EE19F9FD1514"));
            _appVisibility = (NativeMethods.IAppVisibility)Activator.CreateInstance(type);
            // If Advise fails, the failure is logged and reported through ErrorOccurred, but
            // construction goes on and the handlers below are still attached.
            var result = _appVisibility.Advise(_visibilityCallback, out _pdwCookie);
            if (result.Failed())
            {
                Log.Error("IAppVisibility.Advise failed. (HRESULT {0})\n\n{1}".InjectCultureInvariant(result, Environment.StackTrace));
                OnErrorOccurred((long)result);
            }

            _visibilityCallback.IsLauncherVisibleChanged += IsLauncherVisibleChangedHandler;
            _visibilityCallback.AppVisibilityChanged += AppVisibilityChangedHandler;
        }

        public event EventHandler<MonitorModeChangedEventArgs> ModeChanged;
        public event EventHandler<MetroHelperErrorOccurredEventArgs> ErrorOccurred;

        public virtual IEnumerable<DockRegion> GetDockRegions(IDisplayAreaProvider displayAreaProvider)
        {
            return Enumerable.Empty<DockRegion>();
        }

        public bool IsImmersiveBackgroundVisibleAtPoint(PixelPoint point)
        {
            // Finds the window under the point and requires both its class name and its title to
            // match the immersive background window.
            var window = NativeMethods.WindowFromPoint(new NativeMethods.POINT(point));
            var classname = GetClassNameFromWindow(window);
            var title = GetTitleFromWindow(window);
            return classname == ImmersiveBackgroundClassName && title == ImmersiveBackgroundWindowTitle;
        }

        public bool IsImmersiveLauncherVisibleOnScreen(Rect bounds)
        {
            bool isLauncherVisible;

            // The system-wide launcher flag is checked first; only if it is set is the launcher
            // window located to see which screen it covers.
            var result = _appVisibility.IsLauncherVisible(out isLauncherVisible);
            if (result.Failed())
            {
                Log.Error("IAppVisibility.IsLauncherVisible failed. (HRESULT {0})\n\n{1}".InjectCultureInvariant(result, Environment.StackTrace));
                OnErrorOccurred((long)result);
            }

            if (!isLauncherVisible)
            {
                return false;
            }

            NativeMethods.RECT lrect;
            if (!NativeMethods.GetWindowRect(NativeMethods.FindWindow(LauncherClassName, null), out lrect))
            {
                return false;
            }

            // The launcher counts as being on this screen only when its window centre equals the
            // centre of bounds, both computed with integer halves. For example, a launcher window
            // from 0,0 to 1920,1080 and bounds at 0,0 of size 1920x1080 both give (960,540).
            var launcherCenter = new Point(lrect.left + (lrect.right - lrect.left) / 2, lrect.top + (lrect.bottom - lrect.top) / 2);
            var boundsCenter = new Point((int)(bounds.Left + bounds.Width / 2), (int)(bounds.Top + bounds.Height / 2));
            return boundsCenter == launcherCenter;
        }

        public bool IsMetroAppVisibleOnScreen(Rect bounds)
        {
            NativeMethods.MONITOR_APP_VISIBILITY icState;

            // The monitor is found by matching its full rectangle exactly to bounds. Bounds that
            // do not cover exactly one monitor give zero, and the method returns false.
            var monitor = GetMonitorHandle(bounds);
            if (monitor == IntPtr.Zero)
            {
                return false;
            }

            try
            {
                var result = _appVisibility.GetAppVisibilityOnMonitor(monitor, out icState);
                if (result.Failed())
                {
                    Log.Error("IAppVisibility.Advise failed. (HRESULT {0})\n\n{1}".InjectCultureInvariant(result, Environment.StackTrace));
                    OnErrorOccurred((long)result);
                }
            }
            catch (ArgumentException exception)
            {
                Log.Error("IAppVisibility.Advise failed.", exception);
                return false;
            }

            // A state of zero is logged as unknown, and because it is not MAV_APP_VISIBLE the
            // method returns false.
            if (((int)icState) == 0)
            {
                Log.Warn("MONITOR_APP_VISIBILITY is unknown ({0}).".InjectCultureInvariant(icState));
            }
            return icState == NativeMethods.MONITOR_APP_VISIBILITY.MAV_APP_VISIBLE;
        }

        public bool IsDesktopVisibleOnScreen(Rect bounds)
        {
            // The desktop counts as visible only when neither the launcher nor an app is visible
            // on these bounds; this takes two separate COM queries.
            return !IsImmersiveLauncherVisibleOnScreen(bounds) && !IsMetroAppVisibleOnScreen(bounds);
        }

        public MonitorMode GetMonitorMode(Rect bounds)
        {
            // The launcher is checked before app visibility, so when both would report true the
            // result is Launcher.
            if (IsImmersiveLauncherVisibleOnScreen(bounds))
            {
                return MonitorMode.Launcher;
            }

            if (IsMetroAppVisibleOnScreen(bounds))
            {
                return MonitorMode.MetroApp;
            }

            return MonitorMode.Desktop;
        }

        /// <summary>
        /// Each screen's mode is queried, and only Launcher or MetroApp change the result, so the
        /// last screen showing either one decides. For example, screen 1 MetroApp and screen 2
        /// Launcher gives Launcher, and screen 1 Launcher and screen 2 Desktop also gives Launcher.
        /// </summary>
        protected MonitorMode CheckIfLauncherOrMetroAppIsVisibleOnAnyScreen()
        {
            var mode = MonitorMode.Desktop;

            foreach (var screen in Screen.AllScreens)
            {
                var bounds = screen.ToBoundsRect();

                if (GetMonitorMode(bounds) == MonitorMode.Launcher)
                {
                    mode = MonitorMode.Launcher;
                }

                if (GetMonitorMode(bounds) == MonitorMode.MetroApp)
                {
                    mode = MonitorMode.MetroApp;
                }
            }

            return mode;
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                if (_appVisibility != null)
                {
                    try
                    {
                        _appVisibility.Unadvise(_pdwCookie);
                    }
                    catch (ArgumentException)
                    {
                        // This exception is thrown if Advise has not previously been called or the cookie has already been released
                        // Since we don't care, we can just ignore this exception.
                    }
                }
            }
            base.Dispose(disposeManaged);
        }

        protected void OnModeChanged(MonitorMode mode)
        {
            // Events go to the WPF application's dispatcher when there is one. Otherwise they go
            // to the calling thread's own dispatcher, which always has access, so the handlers run
            // at once.
            var dispatcher = System.Windows.Application.Current != null ? System.Windows.Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;

            Action invoker = () =>
            {
                var handler = ModeChanged;
                if (handler != null)
                {
                    handler(this, new MonitorModeChangedEventArgs(mode));
                }
            };

            if (dispatcher.CheckAccess())
            {
                invoker();
            }
            else
            {
                // Off the dispatcher thread the raise is queued, so handlers run later on that
                // thread and the caller does not wait for them.
                dispatcher.BeginInvoke(invoker);
            }
        }

        /// <summary>
        /// Follows the same dispatch rules as OnModeChanged; the code passed in is the failing
        /// HRESULT widened to long.
        /// </summary>
        protected void OnErrorOccurred(long errorCode)
        {
            var dispatcher = System.Windows.Application.Current != null ? System.Windows.Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;

            Action invoker = () =>
            {
                var handler = ErrorOccurred;
                if (handler != null)
                {
                    handler(this, new MetroHelperErrorOccurredEventArgs(errorCode));
                }
            };

            if (dispatcher.CheckAccess())
            {
                invoker();
            }
            else
            {
                dispatcher.BeginInvoke(invoker);
            }
        }

        private static string GetClassNameFromWindow(IntPtr window)
        {
            // The buffer holds 100 characters, and the returned length trims the string. Longer
            // names come back cut short, and a failed call, which returns 0, gives an empty
            // string.
            var classname = new StringBuilder(100);
            var length = NativeMethods.GetClassNameW(window, classname, classname.Capacity);
            return classname.ToString(0, length);
        }

        private static string GetTitleFromWindow(IntPtr window)
        {
            var title = new StringBuilder(100);
            var length = NativeMethods.GetWindowTextW(window, title, title.Capacity);
            return title.ToString(0, length);
        }

        private static IntPtr GetMonitorHandle(Rect bounds)
        {
            var monitorHandle = IntPtr.Zero;

            // The callback runs once for each monitor and records the one whose rcMonitor equals
            // bounds on all four edges. Enumeration always continues, so if several monitors
            // match, the last one wins.
            NativeMethods.MonitorEnumProc callback = (IntPtr monitor, IntPtr hdcMonitor, ref NativeMethods.RECT lprcMonitor, IntPtr data) =>
            {
                var info = new NativeMethods.MONITORINFO();
                // cbSize must be set before GetMonitorInfo so the API knows which structure size
                // it is filling.
                info.cbSize = Marshal.SizeOf(typeof(NativeMethods.MONITORINFO));

                if (!NativeMethods.GetMonitorInfo(monitor, info))
                {
                    // Continue enumeration
                    return true;
                }

                if (info.rcMonitor.left == bounds.Left && info.rcMonitor.right == bounds.Right && info.rcMonitor.top == bounds.Top &&
                    info.rcMonitor.bottom == bounds.Bottom)
                {
                    monitorHandle = monitor;
                }

                // Continue enumeration
                return true;
            };

            NativeMethods.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, callback, IntPtr.Zero);

            if (monitorHandle == IntPtr.Zero)
            {
                Log.Error("IAppVisibility.Advise failed. \n\n{0}".InjectCultureInvariant(Environment.StackTrace));
            }

            return monitorHandle;
        }

        private void AppVisibilityChangedHandler(object sender, AppVisibilityEvents.AppVisibilityEventArgs appVisibilityEventArgs)
        {
            // Any state other than MAV_APP_VISIBLE, including unknown, maps to Desktop.
            OnModeChanged(appVisibilityEventArgs.AppVisibility != NativeMethods.MONITOR_APP_VISIBILITY.MAV_APP_VISIBLE
                ? MonitorMode.Desktop
                : MonitorMode.MetroApp);
        }

        private void IsLauncherVisibleChangedHandler(bool isLauncherVisible)
        {
            // The launcher notification is mapped to a mode on its own, so the launcher hiding
            // reports Desktop without checking whether an app is visible.
            OnModeChanged(isLauncherVisible ? MonitorMode.Launcher : MonitorMode.Desktop);
        }
    }
}
