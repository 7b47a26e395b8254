using System;
using System.Runtime.InteropServices;

namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    /// <summary>
    /// The system DPI, read from the desktop's device context (LOGPIXELSX). Where it cannot be
    /// read the default DPI is given.
    /// </summary>
    public class ScreenDpiProvider : IDpiProvider
    {
        private const int LogPixelsX = 88;

        private static ScreenDpiProvider _instance;

        private ScreenDpiProvider()
        {
        }

        public static ScreenDpiProvider Instance
        {
            get { return _instance ?? (_instance = new ScreenDpiProvider()); }
        }

        public int GetCurrentScreenDpi(int defaultDpi)
        {
            return GetSystemDpi(defaultDpi);
        }

        public int GetVirtualScreenDpi(int defaultDpi)
        {
            return GetSystemDpi(defaultDpi);
        }

        private static int GetSystemDpi(int defaultDpi)
        {
            try
            {
                var hdc = GetDC(IntPtr.Zero);
                try
                {
                    var dpi = GetDeviceCaps(hdc, LogPixelsX);
                    return dpi > 0 ? dpi : defaultDpi;
                }
                finally
                {
                    ReleaseDC(IntPtr.Zero, hdc);
                }
            }
            catch (DllNotFoundException)
            {
                return defaultDpi;
            }
            catch (EntryPointNotFoundException)
            {
                return defaultDpi;
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hdc);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int index);
    }
}
