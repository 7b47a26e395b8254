/*
 * Copies a rectangle of the desktop into a WPF BitmapSource through GDI. The region is blitted
 * into a memory bitmap, wrapped as a GDI+ image, then converted with a target size scaled by the
 * converter's DPI factor. A Win32Exception is logged and yields null; BitBlt and ReleaseDC
 * failures are only logged, and the conversion still proceeds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    public class NativeScreenshotProvider : IScreenshotProvider
    {
        private IDiuConverter _diuConverter;

        public BitmapSource CaptureScreenRegion(Rect screenRect, IDiuConverter diuConverter)
        {
            // Fractional sizes and offsets are truncated, so a width of 100.7 captures 100 pixels.
            var width = (int)screenRect.Width;
            var height = (int)screenRect.Height;
            BitmapSource screenshot = null;
            _diuConverter = diuConverter;

            try
            {
                var desktopWindowHandle = NativeMethods.GetDesktopWindow();
                var hScreenDc = NativeMethods.GetWindowDC(desktopWindowHandle);
                var hMemoryDc = NativeMethods.CreateCompatibleDC(hScreenDc);
                var hBitmap = NativeMethods.CreateCompatibleBitmap(hScreenDc, width, height);
                var hOld = NativeMethods.SelectObject(hMemoryDc, hBitmap);

                // CaptureBlt asks GDI to include layered windows in the copy.
                if (!NativeMethods.BitBlt(hMemoryDc, 0, 0, width, height, hScreenDc, (int) screenRect.X, (int) screenRect.Y, CopyPixelOperation.SourceCopy | CopyPixelOperation.CaptureBlt))
                {
                    Log.Warn("Failed to capture screen region (BitBlt)");
                }

                var bmp = Image.FromHbitmap(hBitmap);

                // The previous object is selected back into the memory DC before the bitmap is
                // deleted, since GDI does not delete an object still selected into a DC.
                NativeMethods.SelectObject(hMemoryDc, hOld);
                NativeMethods.DeleteObject(hBitmap);
                NativeMethods.DeleteObject(hOld);
                NativeMethods.DeleteDC(hMemoryDc);
                if (NativeMethods.ReleaseDC(desktopWindowHandle, hScreenDc) != 1)
                {
                    Log.Warn("Failed to capture screen region (ReleaseDC)");
                }

                // The output size is the captured size times CurrentScreenDpiScaleFactor, so
                // 200×100 at 1.5 gives 300×150.
                var sizeOptions = BitmapSizeOptions.FromWidthAndHeight((int)(width * _diuConverter.CurrentScreenDpiScaleFactor), (int)(height * _diuConverter.CurrentScreenDpiScaleFactor));
                // GetHbitmap creates another GDI handle, which is released right after the
                // BitmapSource is built.
                var handle = bmp.GetHbitmap();
                screenshot = Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, sizeOptions);
                NativeMethods.DeleteObject(handle);
                bmp.Dispose();
            }
            catch (Win32Exception ex)
            {
                Log.Error("Failed to capture screen region.", ex);
            }

            return screenshot;
        }
    }
}
