#region Using

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using ZalreRia.SharedComponents.Logging;
using IntPtr = System.IntPtr;

#endregion

namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// Works around the Windows 7 Alt + Tab inversion bug.
    /// </summary>
    public static class Windows7AltTabInversionBugFix
    {
        private const long WS_EX_TOPMOST = 0x8L;

        /// <summary>
        /// Performs the actual fix by iterating over all top-level windows and clearing the
        /// visible flag of visible, topmost windows that have an empty rectangle.
        /// </summary>
        public static void PerformWindows7AltTabInversionBugFix()
        {
            // EnumWindows returns zero on failure; the callback always returns true so enumeration
            // never stops early, even after a skipped window.
            if (NativeMethods.EnumWindows((IntPtr hwnd, IntPtr lParam) =>
                {
                    IntPtr processId = IntPtr.Zero;
                    ZalreRia.SharedComponents.PInvokes.NativeMethods.GetWindowThreadProcessId(hwnd, out processId);
                    var windowStyle = NativeMethods.GetWindowLong(hwnd, NativeMethods.GWL_STYLE);
                    // Both styles are read before any change, so the logged values show the state
                    // before the visible bit is cleared.
                    long extendedWindowStyle = NativeMethods.GetWindowLong(hwnd, NativeMethods.GWL_EXSTYLE);
                    // Check if the window is a topmost window.
                    if ((extendedWindowStyle & WS_EX_TOPMOST) != 0)
                    {
                        // Check if the window is visible on the desktop
                        if ((windowStyle & NativeMethods.WS_VISIBLE) != 0)
                        {
                            NativeMethods.RECT windowRect;
                            NativeMethods.GetWindowRect(hwnd, out windowRect);

                            string processName;

                            try
                            {
                                // The process name is fetched only for the log message; a process
                                // that has exited since the window was listed makes this throw.
                                processName = Process.GetProcessById((int)processId).ProcessName;
                            }
                            catch (ArgumentException e)
                            {
                                // The process has probably closed since the tool window was created...
                                // We could continue, but the window is probably closing soon too
                                Log.Error("Could not get process from process id " + processId + " for performing Alt + Tab inversion bug fix. Skipping window.", e);
                                // Returning true skips only this window and keeps enumerating the
                                // rest.
                                return true;
                            }
                            catch (InvalidOperationException e)
                            {
                                // The process has probably closed since the tool window was created...
                                // We could continue, but the window is probably closing soon too
                                Log.Error("Could not get process from process id " + processId + " for performing Alt + Tab inversion bug fix. Skipping window.", e);
                                return true;
                            }

                            // Check that rect of window is zero
                            if (windowRect.left - windowRect.right == 0 && windowRect.top - windowRect.bottom == 0)
                            {
                                // Normally it is not OK to use string concatenation when logging
                                // because the string shouldn't be computed if the log level isn't the debug level.
                                // Here I chose to use string concatenation because it makes the log message easier to parse from a log file.
                                Log.Warn("Clearing visibility flag of window with size (" + (windowRect.right - windowRect.left) + ", " + (windowRect.bottom - windowRect.top) + ") located at (" + windowRect.left + ", " + windowRect.top + ").\n" +
                                         "The windows belongs to " + processName + ".\n" +
                                         "style = " + windowStyle + ", exStyle = " + extendedWindowStyle + ".");
                                // Clears only WS_VISIBLE and keeps every other style bit. A zero
                                // return can also be the old style value, so it is logged as a
                                // warning, not treated as a failure.
                                if (NativeMethods.SetWindowLong(hwnd, NativeMethods.GWL_STYLE, windowStyle & ~NativeMethods.WS_VISIBLE) == 0)
                                {
                                    Log.Warn("Windows7AltTabInversionBugFix.PerformWindows7AltTabInversionBugFix(): SetWindowLong returned zero. This might indicate an error. If so, its error code is " + Marshal.GetLastWin32Error());
                                }
                            }
                        }
                    }
                    return true;
                }, IntPtr.Zero) == 0)
            {
                Log.Error("Failed to call NativeMethods.EnumWindows in Windows7AltTabInversionBugFix.PerformWindows7AltTabInversionBugFix. Error code " + Marshal.GetLastWin32Error() + ".");
            }
        }
    }
}
