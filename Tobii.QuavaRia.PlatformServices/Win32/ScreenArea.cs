using System.Windows;

namespace Tobii.QuavaRia.PlatformServices.Win32
{
    /// <summary>
    /// Converts between the primary screen's pixels, device independent units (DIU) and
    /// normalized coordinates (0..1 across the screen).
    /// </summary>
    public static class ScreenArea
    {
        public static Size PrimaryScreenSizePixels
        {
            get { return ScreenUtilities.PrimaryScreenSize; }
        }

        public static Size PrimaryScreenSizeDiu
        {
            get
            {
                var pixels = PrimaryScreenSizePixels;
                var scale = ScreenUtilities.GetScreenDpiScaleFactor();
                return new Size(pixels.Width / scale, pixels.Height / scale);
            }
        }

        public static Point PixelsToDiu(Point pixels)
        {
            var scale = ScreenUtilities.GetScreenDpiScaleFactor();
            return new Point(pixels.X / scale, pixels.Y / scale);
        }

        public static Rect PixelsToDiu(Rect pixels)
        {
            var scale = ScreenUtilities.GetScreenDpiScaleFactor();
            return new Rect(pixels.X / scale, pixels.Y / scale, pixels.Width / scale, pixels.Height / scale);
        }

        public static Point DiuToPixels(Point diu)
        {
            var scale = ScreenUtilities.GetScreenDpiScaleFactor();
            return new Point(diu.X * scale, diu.Y * scale);
        }

        public static Rect DiuToPixels(Rect diu)
        {
            var scale = ScreenUtilities.GetScreenDpiScaleFactor();
            return new Rect(diu.X * scale, diu.Y * scale, diu.Width * scale, diu.Height * scale);
        }

        public static Point NormalizedToPixels(Point normalized)
        {
            var size = PrimaryScreenSizePixels;
            return new Point(normalized.X * size.Width, normalized.Y * size.Height);
        }

        public static Point PixelsToNormalized(Point pixels)
        {
            var size = PrimaryScreenSizePixels;
            return new Point(pixels.X / size.Width, pixels.Y / size.Height);
        }
    }
}
