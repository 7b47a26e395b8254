using System.Diagnostics;

namespace ZalreRia.SharedComponents.Shortcuts.Executers.File
{
    /// <summary>
    /// Opens the file, folder or program a file shortcut points at.
    /// </summary>
    public class FileShortcutExecuter : IShortcutExecuter
    {
        public bool Execute(IShortcut shortcut)
        {
            var fileShortcut = shortcut as FileShortcut;
            if (fileShortcut == null)
            {
                return false;
            }

            Process.Start(new ProcessStartInfo(fileShortcut.Path) { UseShellExecute = true });
            return true;
        }
    }
}
