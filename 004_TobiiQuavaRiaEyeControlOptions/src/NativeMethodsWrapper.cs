using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Interop;
using Tobii.QuavaRia.EyeControlOptions.Presentation;

namespace Tobii.QuavaRia.EyeControlOptions
{
    /// <summary>
    /// Class for interact with native code
    /// </summary>
    public class NativeMethodsWrapper
    {
        /// <summary>
        /// Remove close-cross from title bar on <see cref="MainWindow"/>
        /// </summary>
        public static void RemoveCloseButton(Window window)
        {        
            // Needs a window that already has its handle; -16 selects the window style.
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            var currentValue = Win32.Native.GetWindowLong(hwnd, -16);
            // Clears bit 0x80000 (-524289 is its complement), so the title bar loses its close
            // button.
            Win32.Native.SetWindowLong(hwnd, -16, currentValue & -524289);
        }
    }
}
