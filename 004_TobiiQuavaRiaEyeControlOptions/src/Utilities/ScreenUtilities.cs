namespace Tobii.QuavaRia.EyeControlOptions.Utilities
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Win32;
    using Color = System.Windows.Media.Color;
    using Common.Logging;
    using Graphics = System.Drawing.Graphics;
    using Bitmap = System.Drawing.Bitmap;
    using PixelFormat = System.Drawing.Imaging.PixelFormat;

    /// <summary>
    /// The WPF coordinate system is always measured using device-independent pixels.
    /// A device-independent pixel is defined to be 1/96th of an inch, big enough for most 
    /// applications to be usable on the screen, and the resolution independence.
    /// WPF will automatically make the adjustments on higher-resolution screens, so that
    /// the absolute size of an item will be the same on any display.
    /// 
    /// </summary>
    public static class ScreenUtilities
    {
        public const int DefaultDpi = 96;
        private static int _savedDpi;

        /// <summary>
        /// Returns current screen Dpi in relation to the primary screen in a multiscreen setup.
        /// </summary>
        /// <returns>Current screen Dpi</returns>
        public static int GetScreenDpi()
        {
            if (_savedDpi == 0)
            {
                IntPtr screenDC = IntPtr.Zero;
                int screenDPI = DefaultDpi;
                try
                {
                    screenDC = Native.CreateDC("DISPLAY", null, null, IntPtr.Zero);
                    if (screenDC != IntPtr.Zero)
                    {
                        int dpi = Native.GetDeviceCaps(screenDC, (int)DeviceCap.LOGPIXELSX);
                        if (dpi != 0)
                        {
                            screenDPI = dpi;
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    if (screenDC != IntPtr.Zero)
                    {
                        Native.DeleteDC(screenDC);
                    }
                }

                _savedDpi = screenDPI;
            }

            return _savedDpi;
        }

        /// <summary>
        /// Returns current screen Dpi scale factor
        /// </summary>
        /// <returns>Dpi scale factor, 1.0 if Dpi is 96</returns>
        public static double GetScreenDpiScaleFactor()
        {
            return (double)DefaultDpi / GetScreenDpi();
        }

        public static Size PrimaryScreenSize
        {
            get
            {
                return new Size(SystemParameters.PrimaryScreenWidth / GetScreenDpiScaleFactor(),
                                SystemParameters.PrimaryScreenHeight / GetScreenDpiScaleFactor());
            }
        }

        /// <summary>
        /// Gets the screen's rotation angle.
        /// </summary>
        /// <returns>The rotation angle in degrees: 0, 90, 180 or 270.</returns>
        public static int ScreenRotation
        {
            get
            {
                Native.DEVMODE dm = new Native.DEVMODE();
                dm.dmSize = (ushort)Marshal.SizeOf(dm);

                if (Native.EnumDisplaySettings(null, Native.ENUM_CURRENT_SETTINGS, ref dm) == false)
                {
                    return 0;
                }

                return Convert.ToInt32(dm.dmDisplayOrientation * 90);
            }
        }

        /// <summary>
        /// Ouput screen source rect to BitmapSource image
        /// </summary>
        /// <param name="screenRect">Screen Source Rect</param>
        /// <returns>Output Image</returns>
        public static BitmapSource CaptureRect(Rect screenRect)
        {
            Bitmap bmp = new Bitmap((int)screenRect.Width, (int)screenRect.Height);

            using (Graphics g = Graphics.FromImage(bmp))
            {
                IntPtr hDest = IntPtr.Zero;
                IntPtr hDesktop = IntPtr.Zero;
                IntPtr hSrce = IntPtr.Zero;
                try
                {
                    hDest = g.GetHdc();
                    hDesktop = Native.GetDesktopWindow();
                    hSrce = Native.GetWindowDC(hDesktop);

                    // Copy Screen data below...
                    Native.StretchBlt(hDest, 0, 0, bmp.Width, bmp.Height,
                                      hSrce, (int)screenRect.X, (int)screenRect.Y,
                                      (int)screenRect.Width, (int)screenRect.Height, Native.SRCCOPY + Native.CAPTUREBLT);
                }
                finally
                {
                    Native.ReleaseDC(hDesktop, hSrce);
                    g.ReleaseHdc(hDest);
                }
            }
            
            IntPtr hBitmap = bmp.GetHbitmap();
            BitmapSource bs = Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            Native.DeleteObject(hBitmap);

            bmp.Dispose();
            return bs;
        }
    }
}
