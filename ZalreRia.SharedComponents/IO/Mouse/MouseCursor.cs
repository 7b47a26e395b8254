using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace ZalreRia.SharedComponents.IO.Mouse
{
    /// <summary>
    /// The system mouse cursor, positioned in physical pixels. Positions outside the virtual
    /// desktop are moved to its nearest edge; the desktop bounds are read again by
    /// RefreshVirtualDesktopBounds when screens change.
    /// </summary>
    public class MouseCursor
    {
        private static Rect _virtualDesktopBounds = ReadVirtualDesktopBounds();

        public Point Position
        {
            set
            {
                var bounds = _virtualDesktopBounds;
                var x = Math.Max(bounds.Left, Math.Min(bounds.Right - 1, value.X));
                var y = Math.Max(bounds.Top, Math.Min(bounds.Bottom - 1, value.Y));
                SetCursorPos((int)Math.Round(x), (int)Math.Round(y));
            }
        }

        public static void RefreshVirtualDesktopBounds()
        {
            _virtualDesktopBounds = ReadVirtualDesktopBounds();
        }

        private static Rect ReadVirtualDesktopBounds()
        {
            var screen = System.Windows.Forms.SystemInformation.VirtualScreen;
            return new Rect(screen.Left, screen.Top, screen.Width, screen.Height);
        }

        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int x, int y);
    }
}
