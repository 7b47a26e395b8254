using System;
using System.Windows;
using System.Windows.Interop;

namespace Tobii.QuavaRia.PlatformServices.Win32
{
    /// <summary>
    /// Native window handling of WPF windows.
    /// </summary>
    public static class WindowExtensions
    {
        private const int DwmwaExcludedFromPeek = 12;

        public static IntPtr GetHandle(this Window window)
        {
            return new WindowInteropHelper(window).Handle;
        }

        public static int GetExStyle(this Window window, IntPtr handle)
        {
            return User32.GetWindowLong(handle, (int)WindowLongFlags.GWL_EXSTYLE);
        }

        public static void SetExStyle(this Window window, IntPtr handle, int exStyle)
        {
            User32.SetWindowLong(handle, (int)WindowLongFlags.GWL_EXSTYLE, exStyle);
        }

        /// <summary>
        /// Keeps the window visible when Aero Peek shows the desktop.
        /// </summary>
        public static void ExcludeFromAeroPeek(this Window window)
        {
            int exclude = 1;
            NativeMethods.DwmSetWindowAttribute(window.GetHandle(), DwmwaExcludedFromPeek, ref exclude, sizeof(int));
        }

        /// <summary>
        /// Puts the window on top of the topmost windows without activating it.
        /// </summary>
        public static void BringToTop(this Window window)
        {
            NativeMethods.BringToTop(window.GetHandle());
        }

        /// <summary>
        /// Shows the window as a dialog that stays above the topmost windows until it is closed.
        /// </summary>
        public static bool? ShowModalDialog(this Window window)
        {
            window.Topmost = true;
            return window.ShowDialog();
        }

        /// <summary>
        /// Shows the window as a modal dialog above the topmost windows; when the timeout passes
        /// first, the dialog closes with the timeout result.
        /// </summary>
        public static bool? ShowModalDialog(this Window window, TimeSpan? timeout, bool? timeoutResult)
        {
            if (!timeout.HasValue)
            {
                return window.ShowModalDialog();
            }

            var timer = new System.Windows.Threading.DispatcherTimer { Interval = timeout.Value };
            timer.Tick += (sender, args) =>
                {
                    timer.Stop();
                    if (timeoutResult.HasValue)
                    {
                        window.DialogResult = timeoutResult;
                    }
                    else
                    {
                        window.Close();
                    }
                };
            timer.Start();
            try
            {
                return window.ShowModalDialog();
            }
            finally
            {
                timer.Stop();
            }
        }
    }
}
