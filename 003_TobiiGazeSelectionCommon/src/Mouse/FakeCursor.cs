using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Tobii.GazeSelection.Common.Views;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Logging;
using ZalreRia.SharedComponents.Utilities;
using Cursor = System.Windows.Forms.Cursor;

namespace Tobii.GazeSelection.Common.Mouse
{
    // Fake cursor for fullscreen application(ex. DirectX Application)
    public class FakeCursor : DisposableBase
    {
        /// <summary>
        /// Created on first access to Instance.
        /// </summary>
        private static FakeCursor _instance;

        private readonly FakeCursorViewModel _fakeCursorViewModel;
        private readonly ITransparentCursor _transparentCursor = new TransparentCursor();
        private readonly IViewService _viewService;
        private IView _fakeCursorView;
        private Cursor _currentCursor;

        /// <summary>
        /// Registers FakeCursorView as the view for FakeCursorViewModel with the shared
        /// ViewService. The service keeps the first registration, so later ones are ignored.
        /// </summary>
        private FakeCursor()
        {
            _fakeCursorViewModel = new FakeCursorViewModel();

            _viewService = ViewService.Instance;
            _viewService.RegisterFactoryForViewModel<FakeCursorViewModel, FakeCursorView>();
        }

        public static FakeCursor Instance { get { return _instance ?? (_instance = new FakeCursor()); } }

        public void ShowFakeCursor()
        {
            // This check releases the execution to the main Application thread, otherwise calls can lock up.
            if (System.Windows.Application.Current != null && !System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                // Invoke blocks until the dispatcher has run the method. Send is the highest
                // dispatcher priority, so the call is run ahead of queued work.
                System.Windows.Application.Current.Dispatcher.Invoke(ShowFakeCursor, DispatcherPriority.Send);
                return;
            }

            int cursorImageWidth;
            int cursorImageHeight;
            int hotSpotX;
            int hotSpotY;
            try
            {
                var cursorInfo = new NativeMethods.CURSORINFO();
                cursorInfo.cbSize = Marshal.SizeOf(cursorInfo.GetType());

                // If the cursor info cannot be read, or no cursor handle is present, nothing is
                // shown and any existing view stays as it is.
                if (!NativeMethods.GetCursorInfo(ref cursorInfo) || cursorInfo.hCursor == IntPtr.Zero)
                {
                    return;
                }

                _currentCursor = new Cursor(cursorInfo.hCursor);
                if (_currentCursor == null) return;

                // The hot spot is kept in pixels, so the image can later be shifted to put the hot
                // spot under the real cursor position.
                hotSpotY = _currentCursor.HotSpot.Y;
                hotSpotX = _currentCursor.HotSpot.X;

                // CaptureCursor returns null for a hidden cursor or a failed icon copy, and then
                // nothing is shown.
                var captureCursor = CaptureCursor(cursorInfo);
                if (captureCursor == null){
                    return;
                }

                cursorImageWidth = captureCursor.Size.Width;
                cursorImageHeight = captureCursor.Size.Height;

                // The bitmap is turned into an icon handle only to build the WPF image. The handle
                // is destroyed right after, and the bitmap is disposed.
                var ptr = captureCursor.GetHicon();

                _fakeCursorViewModel.CursorImage = Imaging.CreateBitmapSourceFromHIcon(ptr, new Int32Rect(0, 0, cursorImageWidth, cursorImageHeight), BitmapSizeOptions.FromEmptyOptions());

                NativeMethods.DestroyIcon(ptr);
                captureCursor.Dispose();
            }
            catch (Exception e)
            {
                // Any failure while capturing is logged and the method returns before the view is
                // touched.
                Log.Error("An error occured while trying to get an image of the current cursor: " + e.Message);
                return;
            }

            // Screen coordinates come in pixels and are converted to device-independent units for
            // the WPF view. For example, with a 1:1 conversion, a cursor at (500, 300) with its
            // hot spot at (10, 5) puts the image's top-left corner at (490, 295).
            var cursorPosition = Cursor.Position;
            var diuConverter = new DiuConverter(ScreenDpiProvider.Instance);
            double newCursorImageHeight = diuConverter.ConvertPixelToDiu(cursorImageHeight);
            double newCursorImageWidth = diuConverter.ConvertPixelToDiu(cursorImageWidth);
            _fakeCursorViewModel.CursorLeft = diuConverter.ConvertPixelToDiu(cursorPosition.X) - diuConverter.ConvertPixelToDiu(hotSpotX);
            _fakeCursorViewModel.CursorTop = diuConverter.ConvertPixelToDiu(cursorPosition.Y) - diuConverter.ConvertPixelToDiu(hotSpotY);
            _fakeCursorViewModel.CursorHeight = newCursorImageHeight;
            _fakeCursorViewModel.CursorWidth = newCursorImageWidth;
            if (_fakeCursorView != null) _fakeCursorView.Close();
            _fakeCursorView = _viewService.GetViewForViewModel(_fakeCursorViewModel);
            // Hides the real cursors before showing the view, so the two are not seen together. If
            // transparent.cur was not found, the real cursor stays visible.
            _transparentCursor.OverrideDefaultCursor();
            _fakeCursorView.Show();
            _fakeCursorView.BringToTop();
            // No idea why CursorHeight was reset when showing the view so it is done after again after the show command
            _fakeCursorViewModel.CursorHeight = newCursorImageHeight;
            _fakeCursorViewModel.CursorWidth = newCursorImageWidth;
        }

        /// <summary>
        /// A false restoreRealCursor closes the view but leaves the transparent system cursors in
        /// place.
        /// </summary>
        public void HideFakeCursor(bool restoreRealCursor)
        {
            // Checked before switching threads, so calls made when nothing is shown return at once
            // without marshalling.
            if (_fakeCursorView == null)
            {
                return;
            }
            if (System.Windows.Application.Current != null && !System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() => HideFakeCursor(restoreRealCursor), DispatcherPriority.Send);
                return;
            }

            if (restoreRealCursor)
            {
                _transparentCursor.RestoreDefaultCursor();
            }

            _fakeCursorView.Close();
            _fakeCursorView = null;
        }

        /// <summary>
        /// Releases the last captured cursor and the transparent cursor. It does not close an open
        /// view or restore the system cursors.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            
            base.Dispose(disposeManaged);
            if (disposeManaged)
            {
                if (_currentCursor != null) _currentCursor.Dispose();
                if (_transparentCursor != null) _transparentCursor.Dispose();
            }
        }

        // https://www.codeproject.com/articles/19045/manipulating-the-mouse-cursor-under-vista-and-win7

        #region Bitmap capture

        private static Bitmap CaptureCursor(NativeMethods.CURSORINFO cursorInfo)
        {
            // Only a cursor whose flags equal CURSOR_SHOWING is captured. Any other state returns
            // null.
            if (cursorInfo.flags != (int)NativeMethods.HANFLES.CURSOR_SHOWING)
                return null;

            // Works on a copy of the cursor, and each path below destroys the copy once it is
            // done.
            IntPtr hicon = NativeMethods.CopyIcon(cursorInfo.hCursor);
            if (hicon == IntPtr.Zero)
                return null;

            NativeMethods.ICONINFO iconInfo = new NativeMethods.ICONINFO();

            if (!NativeMethods.GetIconInfo(hicon, ref iconInfo))
            {
                NativeMethods.DestroyIcon(hicon);
                return null;
            }

            // GetIconInfo returns GDI bitmaps that belong to the caller. They are deleted once the
            // mask has been copied into a managed Bitmap.
            using (var maskBitmap = Image.FromHbitmap(iconInfo.hbmMask))
            {
                NativeMethods.DeleteObject(iconInfo.hbmMask);
                if (iconInfo.hbmColor != IntPtr.Zero) NativeMethods.DeleteObject(iconInfo.hbmColor);
                // Is this a monochrome cursor?
                if (maskBitmap.Height == maskBitmap.Width * 2)
                {
                    // A monochrome mask holds the AND half on top of the XOR half. For example, a
                    // 32x64 mask yields a 32x32 result.
                    Bitmap resultBitmap = new Bitmap(maskBitmap.Width, maskBitmap.Width);
                    Graphics desktopGraphics = Graphics.FromHwnd(NativeMethods.GetDesktopWindow());
                    IntPtr desktopHdc = desktopGraphics.GetHdc();

                    IntPtr maskHdc = NativeMethods.CreateCompatibleDC(desktopHdc);
                    IntPtr maskPreviousObject = NativeMethods.SelectObject(maskHdc, maskBitmap.GetHbitmap());

                    using (var resultGraphics = Graphics.FromImage(resultBitmap))
                    {
                        IntPtr resultHdc = resultGraphics.GetHdc();

                        // Copies the lower XOR half (from the row equal to the width), then XORs the upper AND half
                        // onto it. Transparent cursor pixels end up white.
                        NativeMethods.BitBlt(resultHdc, 0, 0, maskBitmap.Width, maskBitmap.Width, maskHdc, 0, maskBitmap.Width, NativeMethods.TernaryRasterOperations.SRCCOPY);

                        NativeMethods.BitBlt(resultHdc, 0, 0, maskBitmap.Width, maskBitmap.Width, maskHdc, 0, 0, NativeMethods.TernaryRasterOperations.SRCINVERT);

                        resultGraphics.ReleaseHdc(resultHdc);
                    }

                    // Puts back the DC's previous object and deletes the bitmap handle that
                    // GetHbitmap created for the mask.
                    NativeMethods.DeleteObject(NativeMethods.SelectObject(maskHdc, maskPreviousObject));
                    NativeMethods.DeleteDC(maskHdc);
                    desktopGraphics.ReleaseHdc(desktopHdc);
                    desktopGraphics.Dispose();
                    NativeMethods.DestroyIcon(hicon);
                    // Turns the white pixels left by the XOR step into transparency, so only the
                    // drawn cursor remains.
                    resultBitmap.MakeTransparent(Color.White);

                    return resultBitmap;
                }
            }

            // This is a color cursor.
            Icon newicon = Icon.FromHandle(hicon);
            // Color cursors are converted directly through Icon, and the copied handle is
            // destroyed once the bitmap exists.
            Bitmap colorBitmap = newicon.ToBitmap();
            NativeMethods.DestroyIcon(hicon);
            return colorBitmap;

        }
        #endregion
    }
}
