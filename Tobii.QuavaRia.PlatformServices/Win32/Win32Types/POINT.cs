using System.Runtime.InteropServices;
using System.Windows;

namespace Tobii.QuavaRia.PlatformServices.Win32.Win32Types
{
    /// <summary>
    /// A point in screen pixels, as Win32 takes it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;

        public POINT(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public POINT(Point point)
            : this((int)point.X, (int)point.Y)
        {
        }
    }
}
