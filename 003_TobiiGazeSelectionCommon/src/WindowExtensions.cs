using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// BringToTop, BringToBottom, MakeClickThrough, SetAsToolWindow and PreventFocus read
    /// WindowInteropHelper.Handle. It is IntPtr.Zero until the native window exists, so call them
    /// after the window's source is initialized.
    /// </summary>
    public static class WindowExtensions
    {
        /// <summary>
        /// Brings a Window to the top
        /// </summary>
        /// <param name="window">Window to bring to top</param>
        public static void BringToTop(this Window window)
        {
            var interopHelper = new WindowInteropHelper(window);

            // -1 is HWND_TOPMOST, so the window stays above all non-topmost windows rather than
            // being raised once. The flags leave size, position and focus unchanged. SetWindowPos
            // returns 0 on failure.
            if (NativeMethods.SetWindowPos(interopHelper.Handle, new IntPtr(-1), 0, 0, 0, 0, NativeMethods.SWP_NOSIZE | NativeMethods.SWP_NOMOVE | NativeMethods.SWP_NOACTIVATE) == 0)
            {
                Log.Warn("Could not bring window to top, error code: " + Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// Brings a Window to the bottom
        /// </summary>
        /// <param name="window">Window to bring to bottom</param>
        public static void BringToBottom(this Window window)
        {
            var interopHelper = new WindowInteropHelper(window);

            // 1 is HWND_BOTTOM. A topmost window placed there also loses its topmost status.
            if (NativeMethods.SetWindowPos(interopHelper.Handle, new IntPtr(1), 0, 0, 0, 0, NativeMethods.SWP_NOSIZE | NativeMethods.SWP_NOMOVE | NativeMethods.SWP_NOACTIVATE) == 0)
            {
                Log.Warn("Could not bring window to bottom, error code: " + Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// Makes the window transparent for hit testing
        /// </summary>
        /// <param name="window">The window</param>
        public static void MakeClickThrough(this Window window)
        {
            var handle = new WindowInteropHelper(window).Handle;
            // The current extended style is read first so the OR below keeps the existing bits.
            var exStyle = NativeMethods.GetWindowLong(handle, NativeMethods.GWL_EXSTYLE);
            
            // WS_EX_NOACTIVATE is added as well, so the window also cannot take focus.
            // SetWindowLong returns the previous style, and 0 is treated as failure.
            if( NativeMethods.SetWindowLong(handle, NativeMethods.GWL_EXSTYLE, exStyle | NativeMethods.WS_EX_TRANSPARENT | NativeMethods.WS_EX_NOACTIVATE) == 0 )
            {
                Log.Warn("Could not set Transparent flag on window. Error code: " + Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// Sets the window as a tool window (removes it from taskbar and alt-tab menu)
        /// </summary>
        /// <param name="window">The window</param>

        public static void SetAsToolWindow(this Window window)
        {

            var interopHelper = new WindowInteropHelper(window);
            int i = NativeMethods.GetWindowLong(interopHelper.Handle, NativeMethods.GWL_EXSTYLE);
            // WS_EX_TOOLWINDOW keeps the window off the taskbar and the Alt+Tab list.
            i |= NativeMethods.WS_EX_TOOLWINDOW;
            NativeMethods.SetWindowLong(interopHelper.Handle, NativeMethods.GWL_EXSTYLE, new IntPtr(i));
        }

        /// <summary>
        /// Prevents Focus stealing in WPF window. Extension method for more convenient usage
        /// </summary>
        /// <param name="window">The Window on which to prevent focus stealing</param>
        public static void PreventFocus(this Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException("window");
            }

            IntPtr handle = new WindowInteropHelper(window).Handle;
            int exStyle = NativeMethods.GetWindowLong(handle, NativeMethods.GWL_EXSTYLE);
            // Only WS_EX_NOACTIVATE is added. Clicking the window no longer activates it, so focus
            // stays where it was.
            if (NativeMethods.SetWindowLong(handle, NativeMethods.GWL_EXSTYLE, exStyle | NativeMethods.WS_EX_NOACTIVATE) == 0)
            {
                Log.Warn("Could not set NoActivate flag on window. Error code: " + Marshal.GetLastWin32Error());
            }
        }

        public static void ExcludeFromAeroPeek(this Window window)
        {
            try
            {
                // Where dwmapi.dll is absent this call throws DllNotFoundException, which is
                // caught below.
                if (NativeMethods.DwmIsCompositionEnabled())
                {
                    var handle = new WindowInteropHelper(window);
                    // Creates the native handle if the window has not been shown yet, so this
                    // method, unlike the others, can run before Show.
                    handle.EnsureHandle();

                    // The attribute value is passed by pointer. The buffer is freed in finally
                    // even if the call throws.
                    IntPtr excludePreviewAttributePointer = Marshal.AllocHGlobal(sizeof(int));
                    try
                    {
                        Marshal.WriteInt32(excludePreviewAttributePointer, 1); //setting exclude Aero Peek Preview to true 
                        // DwmSetWindowAttribute returns an HRESULT, and any non-zero value means
                        // failure.
                        if (NativeMethods.DwmSetWindowAttribute(handle.Handle, NativeMethods.DwmWindowAttribute.DWMWA_EXCLUDED_FROM_PEEK, excludePreviewAttributePointer, sizeof(int)) != 0)
                        {
                            Log.Warn("Failed to set window property Exclude from Peek, error code: " + Marshal.GetLastWin32Error());
                        }
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(excludePreviewAttributePointer);
                    }
                }
            }
            catch (DllNotFoundException e)
            {

                Log.Warn("Failed to set window property Exclude from Peek due to dll not found exception", e);
            }
        }

        /// <summary>
        /// Sets a window as the owner of the selected window, the owner window gets tagged for any owned window, so owned windows are closed and removed when the window is closed. The main point of this is to make a window overlay another window.
        /// </summary>
        /// <param name="window">The owned window.</param>
        /// <param name="ownerWindowHandle">The handle of the owner window.</param>
        public static void SetOwner(this Window window, IntPtr ownerWindowHandle)
        {
            // Assigning IntPtr.Zero would clear the owner instead of setting one, so it is refused
            // with a warning.
            if (ownerWindowHandle.Equals(IntPtr.Zero))
            {
                Log.Warn("Can't set owner window to IntPtr.Zero");
                return;
            }

            var helper = new WindowInteropHelper(window);
            // An owned window stays above its owner and is destroyed along with it.
            helper.Owner = ownerWindowHandle;
        }

        /// <summary>
        /// Sets a window as the owner of the selected window, the owner window gets tagged for any owned window, so owned windows are closed and removed when the window is closed. The main point of this is to make a window overlay another window.
        /// </summary>
        /// <param name="window">The owned window.</param>
        /// <param name="ownerWindowTitle">The titel of the owner window.</param>
        public static void SetOwner(this Window window, string ownerWindowTitle)
        {
            if (string.IsNullOrEmpty(ownerWindowTitle))
            {
                Log.Warn("Can't find window handle of empty title window.");
                return;
            }

            // Only visible windows of this process are searched.
            var ownerWindowHandle = GetWindowHandle(ownerWindowTitle);

            if (ownerWindowHandle.Equals(IntPtr.Zero))
            {
                Log.Warn(string.Format(CultureInfo.InvariantCulture, "Can't find window handle of window titled {0}.", ownerWindowTitle));
                return;
            }

            SetOwner(window, ownerWindowHandle);
        }

        public static IntPtr GetHandle(this Window window)
        {
            return new WindowInteropHelper(window).Handle;
        }

        /// <summary>
        /// The extended window style bits (GWL_EXSTYLE) of the window with the given handle.
        /// </summary>
        public static int GetAttributes(this Window window, IntPtr handle)
        {
            return NativeMethods.GetWindowLong(handle, NativeMethods.GWL_EXSTYLE);
        }

        public static void SetAttributes(this Window window, IntPtr handle, int extendedStyles)
        {
            NativeMethods.SetWindowLong(handle, NativeMethods.GWL_EXSTYLE, extendedStyles);
        }

        public static IntPtr GetWindowHandle(string windowTitleBarText)
        {
            var windowHandle = IntPtr.Zero;
            var thisProcessId = Process.GetCurrentProcess().Id;

            // Enumeration continues after a match, so if several windows share the title the last
            // one enumerated wins. IntPtr.Zero is returned when none match.
            NativeMethods.EnumWindows((candidateWindowHandle, param) =>
                                          {
                                              if (NativeMethods.IsWindowVisible(candidateWindowHandle))
                                              {
                                                  var processId = IntPtr.Zero;
                                                  ZalreRia.SharedComponents.PInvokes.NativeMethods.GetWindowThreadProcessId(candidateWindowHandle, out processId);
                                                  if (processId.ToInt32() == thisProcessId)
                                                  {
                                                      int length = NativeMethods.GetWindowTextLengthW(candidateWindowHandle);
                                                      // Passing length + 1 below leaves room for the
                                                      // terminating null. Windows with empty titles return
                                                      // 0 and are skipped.
                                                      var stringBuilder = new StringBuilder(length);
                                                      if (NativeMethods.GetWindowTextW(candidateWindowHandle, stringBuilder, length + 1) != 0)
                                                      {
                                                          // The match is exact and case-sensitive.
                                                          if (stringBuilder.ToString() == windowTitleBarText)
                                                          {
                                                              windowHandle = candidateWindowHandle;
                                                          }
                                                      }
                                                  }
                                              }

                                              return true;
                                          }, IntPtr.Zero);

            return windowHandle;
        }
    }
}
