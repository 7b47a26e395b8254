using System;
using System.Windows;
using System.Windows.Interop;
using Tobii.GazeSelection.Common.Mouse;

namespace Tobii.GazeSelection.Common.Views
{
    // This class fixes "Secure desktop got Stuck bug".
    // When you temporarily use "WS_EX_TOPMOST", make superior window the owner of topmost window temporarily.
    // After that discard superiore window and restore owner to original window. 
    public class TopmostBugFixWindow : Window
    {
        public TopmostBugFixWindow()
        {
            Loaded += TopmostBugfixWindowOnLoaded;
        }

        public void SetTopmost()
        {
            // -1 is HWND_TOPMOST for SetWindowPos, which lifts the owner window above all
            // non-topmost windows.
            IntPtr hwnd = new IntPtr(-1);
            SetOwnerWindowPos(hwnd);
        }

        public void DiscardTopmost()
        {
            // -2 is HWND_NOTOPMOST, which returns the owner window to the normal z-order band.
            IntPtr hwnd = new IntPtr(-2);
            SetOwnerWindowPos(hwnd);
        }

        /// <summary>
        /// The owner is made topmost as soon as the window loads, because the native handle and its
        /// owner exist by then.
        /// </summary>
        private void TopmostBugfixWindowOnLoaded(object sender, RoutedEventArgs e)
        {
            SetTopmost();
        }

        /// <summary>
        /// Changes the z-order of the owner window, not this one. Without an owner nothing changes.
        /// Position, size and activation are left untouched.
        /// </summary>
        private bool SetOwnerWindowPos(IntPtr precedingWindow)
        {
            var parentHadle = NativeMethods.GetWindow(new WindowInteropHelper(this).Handle, NativeMethods.GetWindowCmd.GW_OWNER);
            if (parentHadle != IntPtr.Zero && NativeMethods.SetWindowPos(parentHadle, precedingWindow, 0, 0, 0, 0,
                NativeMethods.SWP.SWP_NOMOVE | NativeMethods.SWP.SWP_NOSIZE | NativeMethods.SWP.SWP_NOACTIVATE) != 0)
                return false;

            return true;
        }

    }
}
