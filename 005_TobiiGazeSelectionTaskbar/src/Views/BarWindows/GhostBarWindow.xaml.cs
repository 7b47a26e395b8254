namespace Tobii.GazeSelection.Taskbar.Views.BarWindows
{
    using System.Windows;

    // The ghost bar is used to get reserved screen space from windows.
    // It is like the normal taskbar, but has no content and cannot be seen or accessed.
    public class GhostBarWindow : DockedWindow
    {
        /// <summary>
        /// Transparent and without a background, so the window reserves its edge space with nothing
        /// visible drawn.
        /// </summary>
        public GhostBarWindow()
        {
            Title = "Ghost bar";
            WindowStyle = WindowStyle.None;
            Topmost = false;
            AllowsTransparency = true;
            ShowInTaskbar = false;
            Background = null;
        }
    }
}
