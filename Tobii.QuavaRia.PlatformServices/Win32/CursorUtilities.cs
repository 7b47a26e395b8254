using System.Runtime.InteropServices;
using System.Windows;
using Tobii.QuavaRia.PlatformServices.Win32.Win32Types;

namespace Tobii.QuavaRia.PlatformServices.Win32
{
    /// <summary>
    /// Reads the cursor position and sends mouse wheel input.
    /// </summary>
    public static class CursorUtilities
    {
        private const uint InputMouse = 0;
        private const uint MouseEventWheel = 0x0800;
        private const uint MouseEventHorizontalWheel = 0x1000;

        /// <summary>
        /// Gets the cursor position, in pixels.
        /// </summary>
        public static Point GetCursorPosition()
        {
            POINT point;
            if (!NativeMethods.GetCursorPos(out point))
            {
                throw new PlatformServicesException("Failed to get the cursor position.");
            }

            return new Point(point.x, point.y);
        }

        /// <summary>
        /// Turns the mouse wheel by an amount (120 is one notch; positive is away from the user, or
        /// right for the horizontal wheel).
        /// </summary>
        public static void Wheel(int amount, bool horizontal)
        {
            var input = new NativeMethods.Input
            {
                type = InputMouse,
                mi = new NativeMethods.MouseInput
                {
                    mouseData = amount,
                    dwFlags = horizontal ? MouseEventHorizontalWheel : MouseEventWheel
                }
            };

            if (NativeMethods.SendInput(1, new[] { input }, Marshal.SizeOf(typeof(NativeMethods.Input))) != 1)
            {
                throw new PlatformServicesException("Failed to send the mouse wheel input.");
            }
        }
    }
}
