using System;

namespace Tobii.QuavaRia.PlatformServices.Win32
{
    /// <summary>
    /// Reads and sets whether the screen saver is enabled, and ends a running screen saver.
    /// </summary>
    public static class WindowsScreenSaver
    {
        private const uint SPI_GETSCREENSAVEACTIVE = 0x0010;
        private const uint SPI_SETSCREENSAVEACTIVE = 0x0011;
        private const uint SPI_GETSCREENSAVERRUNNING = 0x0072;
        private const uint SPIF_SENDWININICHANGE = 0x0002;
        private const uint DESKTOP_READOBJECTS = 0x0001;
        private const uint DESKTOP_WRITEOBJECTS = 0x0080;

        public static bool IsEnabled
        {
            get
            {
                int active = 0;
                if (!NativeMethods.SystemParametersInfo(SPI_GETSCREENSAVEACTIVE, 0, ref active, 0))
                {
                    throw new PlatformServicesException("Failed to read whether the screen saver is enabled.");
                }

                return active != 0;
            }

            set
            {
                if (!NativeMethods.SystemParametersInfo(SPI_SETSCREENSAVEACTIVE, value ? 1u : 0u, IntPtr.Zero, SPIF_SENDWININICHANGE))
                {
                    throw new PlatformServicesException("Failed to set whether the screen saver is enabled.");
                }
            }
        }

        /// <summary>
        /// Closes a running screen saver: the windows on the screen saver's desktop or, where it runs
        /// on the user's desktop, the foreground window. Does nothing while no screen saver runs.
        /// </summary>
        public static void Kill()
        {
            int running = 0;
            if (!NativeMethods.SystemParametersInfo(SPI_GETSCREENSAVERRUNNING, 0, ref running, 0) || running == 0)
            {
                return;
            }

            IntPtr desktop = NativeMethods.OpenDesktop("Screen-saver", 0, false, DESKTOP_READOBJECTS | DESKTOP_WRITEOBJECTS);
            if (desktop != IntPtr.Zero)
            {
                NativeMethods.EnumDesktopWindows(desktop, (hWnd, lParam) =>
                {
                    if (NativeMethods.IsWindowVisible(hWnd))
                    {
                        NativeMethods.PostMessage(hWnd, (int)WindowsMessage.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                    }

                    return true;
                }, IntPtr.Zero);
                NativeMethods.CloseDesktop(desktop);
            }
            else
            {
                NativeMethods.PostMessage(User32.GetForegroundWindow(), (int)WindowsMessage.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }
    }
}
