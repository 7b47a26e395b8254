/*
 * Converts GDI+ images into WPF BitmapSource objects by way of a native HBITMAP handle. The Image
 * overload copies the image into a temporary Bitmap and forwards it to the Bitmap overload. That
 * overload builds the source from the handle and deletes the handle whether or not creation
 * succeeds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Tobii.GazeSelection.Keyboard
{
    public static class BitmapExtensions
    {
        public static BitmapSource ToBitmapSource(this Bitmap source)
        {
            var ptr = source.GetHbitmap();
            
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(
                    ptr,
                    IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            catch (Win32Exception)
            {
                // A Win32Exception during conversion yields null, so callers must handle a null
                // BitmapSource.
                return null;
            }
            finally
            {
                // delete handle to avoid memory leak
                NativeMethods.DeleteObject(ptr);
            }
        }

        public static BitmapSource ToBitmapSource(this Image source)
        {
            // The temporary copy is disposed right after conversion, since the returned
            // BitmapSource no longer depends on it.
            var bitmap = new Bitmap(source);
            var bitmapSource = bitmap.ToBitmapSource();
            bitmap.Dispose();

            return bitmapSource;
        }
    }
}
