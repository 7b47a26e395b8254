using System;
using System.Windows;

namespace Tobii.QuavaRia.Client.Interaction
{
    /// <summary>
    /// A region of a window: the window's handle and the region in its client coordinates.
    /// </summary>
    public class WindowBoundInteractionRegionIdentifier
    {
        public WindowBoundInteractionRegionIdentifier(IntPtr windowHandle, Rect region)
        {
            WindowHandle = windowHandle;
            Region = region;
        }

        public IntPtr WindowHandle { get; private set; }
        public Rect Region { get; private set; }
    }
}
