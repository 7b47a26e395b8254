using System.Windows.Forms;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.Mouse
{
    public static class CursorUtils
    {
        /// <summary>
        /// The system cursors (OCR_*) that SetAllCursors replaces: arrow, I-beam, wait, cross, up
        /// arrow, the four sizing cursors, size-all, no, hand and app-starting.
        /// </summary>
        private static readonly uint[] SystemCursorIds = { 32512, 32513, 32514, 32515, 32516, 32642, 32643, 32644, 32645, 32646, 32648, 32649, 32650 };

        private const uint SPI_SETCURSORS = 0x0057;

        /// <summary>
        /// Screen coordinates in physical pixels, not device-independent units.
        /// </summary>
        public static PixelPoint CurrentCursorPosition()
        {
            NativeMethods.POINT lpPoint;
            NativeMethods.GetCursorPos(out lpPoint);

            return lpPoint; // Implicit cast to PixelPoint
        }

        /// <summary>
        /// Shows the given cursor in place of every system cursor until ResetAllDefaultCursors.
        /// </summary>
        public static void SetAllCursors(Cursor cursor)
        {
            foreach (var cursorId in SystemCursorIds)
            {
                // SetSystemCursor takes ownership of (and destroys) the handle, so each gets a copy.
                NativeMethods.SetSystemCursor(NativeMethods.CopyIcon(cursor.Handle), cursorId);
            }
        }

        /// <summary>
        /// Reloads the user's system cursors.
        /// </summary>
        public static void ResetAllDefaultCursors()
        {
            NativeMethods.SystemParametersInfo(SPI_SETCURSORS, 0, System.IntPtr.Zero, 0);
        }
    }
}
