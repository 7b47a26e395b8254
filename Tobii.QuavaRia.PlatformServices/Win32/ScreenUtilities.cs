using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Tobii.QuavaRia.PlatformServices.Win32
{
    /// <summary>
    /// Primary screen size, DPI scaling, rotation and capture.
    /// </summary>
    public static class ScreenUtilities
    {
        /// <summary>
        /// Gets the size of the primary screen, in pixels.
        /// </summary>
        public static System.Windows.Size PrimaryScreenSize
        {
            get
            {
                var bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                return new System.Windows.Size(bounds.Width, bounds.Height);
            }
        }

        /// <summary>
        /// Gets the rotation of the primary screen in degrees: 0, 90, 180 or 270.
        /// </summary>
        public static int ScreenRotation
        {
            get
            {
                switch (System.Windows.Forms.SystemInformation.ScreenOrientation)
                {
                    case System.Windows.Forms.ScreenOrientation.Angle90:
                        return 90;
                    case System.Windows.Forms.ScreenOrientation.Angle180:
                        return 180;
                    case System.Windows.Forms.ScreenOrientation.Angle270:
                        return 270;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Gets the factor of pixels per device independent unit (1.0 at 96 DPI).
        /// </summary>
        public static double GetScreenDpiScaleFactor()
        {
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                return graphics.DpiX / 96.0;
            }
        }

        /// <summary>
        /// Captures a rectangle of the screen, in pixels.
        /// </summary>
        public static ImageSource CaptureRect(Rect pixelRect)
        {
            var width = Math.Max(1, (int)pixelRect.Width);
            var height = Math.Max(1, (int)pixelRect.Height);
            using (var bitmap = new Bitmap(width, height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.CopyFromScreen((int)pixelRect.X, (int)pixelRect.Y, 0, 0, new System.Drawing.Size(width, height));
                }

                IntPtr hBitmap = bitmap.GetHbitmap();
                try
                {
                    return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    NativeMethods.DeleteObject(hBitmap);
                }
            }
        }
    }
}
