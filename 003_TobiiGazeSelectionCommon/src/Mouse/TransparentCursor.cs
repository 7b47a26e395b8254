/*
 * Swaps every system cursor for the transparent.cur file found beside the executing assembly, and
 * puts the user's cursors back on request. If the file is absent, the override does nothing and
 * returns false.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Common.Mouse
{
    public class TransparentCursor : DisposableBase, ITransparentCursor
    {
        private readonly Cursor _transparentCursor;

        public TransparentCursor()
        {
            var exeDirectoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;
            var transparentCursorPath = Path.Combine(exeDirectoryPath, "transparent.cur");

            if (File.Exists(transparentCursorPath))
            {
                _transparentCursor = new Cursor(transparentCursorPath);
            }
        }

        /// <summary>
        /// Static, so it is shared by all instances and reflects the latest override or restore
        /// made by any of them.
        /// </summary>
        public static bool IsSet { get; private set; }

        public bool OverrideDefaultCursor()
        {
            if (_transparentCursor == null)
            {
                return false;
            }
            CursorUtils.SetAllCursors(_transparentCursor);
            IsSet = true;
            return true;
        }

        public void RestoreDefaultCursor()
        {
            // Reloads the system cursors whether or not an override was made, and clears IsSet.
            CursorUtils.ResetAllDefaultCursors();
            IsSet = false;
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (!disposeManaged) return;
            if (_transparentCursor != null) _transparentCursor.Dispose();
        }
    }
}
