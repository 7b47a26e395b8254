using System;
using System.Runtime.InteropServices;

namespace Tobii.QuavaRia.PlatformServices.Win32.Win32Types
{
    /// <summary>
    /// A window's new position and size (WM_WINDOWPOSCHANGING).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPOS
    {
        public IntPtr hwnd;
        public IntPtr hwndInsertAfter;
        public int x;
        public int y;
        public int cx;
        public int cy;
        public int flags;
    }
}
