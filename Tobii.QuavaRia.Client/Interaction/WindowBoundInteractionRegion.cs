using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Tobii.QuavaRia.Client.Interaction
{
    /// <summary>
    /// A region that follows a window: its bounds are the identifier's region moved to where the
    /// window's client area is on screen now. It has none while the window is gone or hidden.
    /// </summary>
    public class WindowBoundInteractionRegion : InteractionRegion
    {
        private readonly WindowBoundInteractionRegionIdentifier _identifier;

        public WindowBoundInteractionRegion(WindowBoundInteractionRegionIdentifier regionIdentifier)
        {
            if (regionIdentifier == null)
            {
                throw new ArgumentNullException("regionIdentifier");
            }
            _identifier = regionIdentifier;
        }

        public WindowBoundInteractionRegionIdentifier RegionIdentifier
        {
            get { return _identifier; }
        }

        protected override object Identifier
        {
            get { return _identifier; }
        }

        public override Rect? ScreenBounds
        {
            get
            {
                if (!IsWindowVisible(_identifier.WindowHandle))
                {
                    return null;
                }
                var origin = new POINT();
                if (!ClientToScreen(_identifier.WindowHandle, ref origin))
                {
                    return null;
                }
                var region = _identifier.Region;
                region.Offset(origin.X, origin.Y);
                return region;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ClientToScreen(IntPtr hWnd, ref POINT point);
    }
}
