/*
 * Brings the taskbar window, found by its class name, to the foreground and returns whether that
 * succeeded.
 */
namespace Tobii.QuavaRia.EyeControlOptions.Utilities
{
    using System;
    using System.Security;
    using System.Windows;
    using Win32;

    public static class DesktopHelper
    {
        public static bool FocusDesktop()
        {
            IntPtr hNativeTaskBar = Native.FindWindow("Shell_TrayWnd", null);
            return Native.SetForegroundWindow(hNativeTaskBar);
        }
    }
}
