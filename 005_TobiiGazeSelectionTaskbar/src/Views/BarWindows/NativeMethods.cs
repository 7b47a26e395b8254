namespace Tobii.GazeSelection.Taskbar.Views.BarWindows
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;
    using Common.DisplayAreaHandling;

    /// <summary>
    /// The shell's application desktop toolbar (app bar) calls that dock the taskbar window at a
    /// screen edge and reserve its strip of the work area.
    /// </summary>
    internal static class NativeMethods
    {
        private const int ABM_NEW = 0x00;
        private const int ABM_REMOVE = 0x01;
        private const int ABM_QUERYPOS = 0x02;
        private const int ABM_SETPOS = 0x03;
        private const int ABM_WINDOWPOSCHANGED = 0x09;

        public enum ABEdge
        {
            ABE_LEFT = 0,
            ABE_TOP = 1,
            ABE_RIGHT = 2,
            ABE_BOTTOM = 3
        }

        /// <summary>
        /// Registers the window as an app bar; returns the callback message id, or 0 on failure.
        /// </summary>
        public static int RegisterBar(Window window)
        {
            var data = NewData(window);
            data.uCallbackMessage = RegisterWindowMessage("AppBarMessage_" + Guid.NewGuid().ToString("N"));
            return SHAppBarMessage(ABM_NEW, ref data) != IntPtr.Zero ? data.uCallbackMessage : 0;
        }

        public static void UnregisterBar(Window window)
        {
            var data = NewData(window);
            SHAppBarMessage(ABM_REMOVE, ref data);
        }

        /// <summary>
        /// Asks the shell for a strip of the given width at the edge; true when it grants the full
        /// width.
        /// </summary>
        public static bool ABQueryXPos(Window window, IDisplayAreaProvider displayArea, ABEdge edge, double diuWidth)
        {
            var data = NewStrip(window, displayArea, edge, diuWidth);
            var requested = data.rc.right - data.rc.left;
            SHAppBarMessage(ABM_QUERYPOS, ref data);
            return data.rc.right - data.rc.left >= requested;
        }

        public static void ABSetPos(Window window, IDisplayAreaProvider displayArea, ABEdge edge, double diuWidth)
        {
            var data = NewStrip(window, displayArea, edge, diuWidth);
            SHAppBarMessage(ABM_QUERYPOS, ref data);
            SHAppBarMessage(ABM_SETPOS, ref data);
        }

        public static void SendChangedPositionMessage(Window window)
        {
            var data = NewData(window);
            SHAppBarMessage(ABM_WINDOWPOSCHANGED, ref data);
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        private static APPBARDATA NewData(Window window)
        {
            var data = new APPBARDATA();
            data.cbSize = Marshal.SizeOf(typeof(APPBARDATA));
            data.hWnd = new WindowInteropHelper(window).Handle;
            return data;
        }

        private static APPBARDATA NewStrip(Window window, IDisplayAreaProvider displayArea, ABEdge edge, double diuWidth)
        {
            var data = NewData(window);
            data.uEdge = (int)edge;
            var pixelWidth = (int)Math.Round(diuWidth * displayArea.PixelWidth / displayArea.DiuWidth);
            data.rc.top = displayArea.PixelTop;
            data.rc.bottom = displayArea.PixelTop + displayArea.PixelHeight;
            data.rc.left = edge == ABEdge.ABE_LEFT ? displayArea.PixelLeft : displayArea.PixelLeft + displayArea.PixelWidth - pixelWidth;
            data.rc.right = data.rc.left + pixelWidth;
            return data;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public int uEdge;
            public RECT rc;
            public IntPtr lParam;
        }

        [DllImport("shell32.dll")]
        private static extern IntPtr SHAppBarMessage(int dwMessage, ref APPBARDATA pData);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string msg);
    }
}
