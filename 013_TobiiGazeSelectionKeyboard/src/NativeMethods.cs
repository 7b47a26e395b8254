using System;
using System.Runtime.InteropServices;

namespace Tobii.GazeSelection.Keyboard
{
    internal static class NativeMethods
    {
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeleteObject(IntPtr hObject);

        [DllImport("user32.dll")]
        internal static extern short GetKeyState(int nVirtKey);
    }
}
