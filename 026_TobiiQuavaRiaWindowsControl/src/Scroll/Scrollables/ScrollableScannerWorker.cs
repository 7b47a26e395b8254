/*
 * On each cycle of the base worker thread, reads the cursor position and finds the window under
 * it. Windows of excluded processes or window classes are skipped, and for the rest a provider
 * chosen by process and class returns the scrollable at that point. ActiveScrollableChanged is
 * raised only when that scrollable differs from the last one. When no window or no scrollable is
 * found, the active scrollable is cleared and Empty args are raised once. The only state kept
 * between cycles is _activeScrollable, which Scan and ClearActiveScrollable update before
 * notifying subscribers on the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Windows;
using Tobii.QuavaRia.PlatformServices;
using Tobii.QuavaRia.PlatformServices.Win32;
using Tobii.QuavaRia.PlatformServices.Win32.Win32Types;

namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    /// <summary>
    /// Scanner that continuously looks for scrollable elements and their bounding rectangles.
    /// Scrollable elements are ones either having UIAutomation ScrollPattern or being instance
    /// of windows class 'RichEdit20W' that support scrolling using mouse wheel events.
    /// </summary>
    public sealed class ScrollableScannerWorker : ScrollableScannerWorkerThread
    {
        /// <summary>
        /// Windows of these processes are passed over without clearing the active scrollable.
        /// </summary>
        private readonly List<int> _excludedProcessIds = new List<int>();
        /// <summary>
        /// Scan checks this list against the class name of the window under the cursor.
        /// </summary>
        private readonly List<string> _exludedProcessNames = new List<string>();
        private IScrollable _activeScrollable;
        private const string FirefoxFlashPluginSandboxProcessName = "GeckoFPSandboxC";

        public ScrollableScannerWorker(bool ignoreScrollablesFromThisProcess)
        {
            if (ignoreScrollablesFromThisProcess)
            {
                // Adds the current process, so its own windows are never picked up as scrollables.
                _excludedProcessIds.Add(Process.GetCurrentProcess().Id);
            }
            _exludedProcessNames.Add(FirefoxFlashPluginSandboxProcessName);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _activeScrollable = null;
        }

        /// <summary>
        /// Use to receive information about the active scrollable, whenever the active scrollable changes.
        /// </summary>
        /// <remarks>
        /// The event subscribers will receive active scrollable change notifications on the scanner worker thread.
        /// </remarks>
        public event EventHandler<ActiveScrollableChangedEventArgs> ActiveScrollableChanged;

        /// <summary>
        /// Called when worker starts.
        /// </summary>
        protected override void OnStart()
        {
            // If a scrollable is still held from an earlier run, subscribers receive Empty once
            // before scanning starts.
            ClearActiveScrollable();
        }

        /// <summary>
        /// Called on each scan cycle.
        /// </summary>
        protected override void OnCycle()
        {
            Scan();
        }

        private void Scan()
        {
            Point cursorPoint;

            try
            {
                cursorPoint = CursorUtilities.GetCursorPosition();
            }
            catch (PlatformServicesException exception)
            {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "{0} caught in ScrollableScannerWorker.Scan.",
                    exception.GetType()));
                // A failed cursor read ends this cycle and leaves the active scrollable unchanged.
                return;
            }

            var hwnd = GetHwndFromPoint(cursorPoint);
            if (hwnd == IntPtr.Zero)
            {
                ClearActiveScrollable();
                return;
            }

            //if it is a scroll/imagezoom from another state activity app the point at pos
            //maybe is constained to this tobii app and we will get a look 'through'...(excluding tobii Process Id constrain top my match)
            var processId = GetProcessIdFromHwnd(hwnd);
            if (_excludedProcessIds.Contains(processId))
            {
                // Returning without clearing means a scrollable found earlier stays active while
                // the cursor is over an excluded process's window.
                return;
            }

            var classNameBuffer = new StringBuilder();
            User32.GetClassName(hwnd, classNameBuffer, classNameBuffer.Capacity);
            var className = classNameBuffer.ToString();

            // Check if we should ignore the process
            if (_exludedProcessNames.Contains(className))
            {
                return;
            }

            // The provider is chosen from the process id and the class name buffer; a null result
            // from FromPoint clears the active scrollable.
            var provider = ScrollableProviderFactory.GetProvider(processId, classNameBuffer);
            var scrollable = provider.FromPoint(cursorPoint);
            if (scrollable == null)
            {
                ClearActiveScrollable();
                return;
            }

            var rootHandle = GetRootHwnd(hwnd);
            // The top-level ancestor is compared with the foreground window, so a child control
            // counts as in front when its top window is.
            var isInForeground = rootHandle == User32.GetForegroundWindow();

            // Active scrollable changed, notify!
            if (_activeScrollable == null || !_activeScrollable.Equals(scrollable))
            {
                // Sameness is decided by Equals, so an equal scrollable found again raises
                // nothing, and a change in foreground state alone is not reported.
                _activeScrollable = scrollable;
                OnActiveScrollableCapabilitiesChanged(
                    new ActiveScrollableChangedEventArgs(cursorPoint, isInForeground, scrollable));
            }
        }

        private void ClearActiveScrollable()
        {
            // The null check means repeated empty cycles raise Empty only once.
            if (_activeScrollable != null)
            {
                _activeScrollable = null;
                OnActiveScrollableCapabilitiesChanged(ActiveScrollableChangedEventArgs.Empty);
            }
        }

        private void OnActiveScrollableCapabilitiesChanged(ActiveScrollableChangedEventArgs e)
        {
            // The delegate is copied before the null test, so an unsubscribe between the test and
            // the call cannot leave a null to invoke.
            var handler = ActiveScrollableChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private static IntPtr GetHwndFromPoint(Point point)
        {
            var p = new POINT(point);
            return User32.WindowFromPoint(p);
        }

        private static IntPtr GetRootHwnd(IntPtr hwnd)
        {
            if (hwnd != IntPtr.Zero)
            {
                // GA_ROOT walks up through the parents to the top-level window; a zero handle is
                // returned unchanged.
                hwnd = User32.GetAncestor(hwnd, User32.GA_ROOT);
            }

            return hwnd;
        }

        private static int GetProcessIdFromHwnd(IntPtr hwnd)
        {
            uint processId;
            User32.GetWindowThreadProcessId(hwnd, out processId);
            // With checked, a process id above int.MaxValue throws OverflowException instead of
            // wrapping to a negative number.
            return checked((int)processId);
        }
    }
}
