using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.Mouse
{
    public static class CursorUtils
    {
        /// <summary>
        /// Screen coordinates in physical pixels, not device-independent units.
        /// </summary>
        public static PixelPoint CurrentCursorPosition()
        {
            NativeMethods.POINT lpPoint;
            NativeMethods.GetCursorPos(out lpPoint);

            return lpPoint; // Implicit cast to PixelPoint
        }
    }
}
