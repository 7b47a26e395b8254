namespace Tobii.GazeSelection.Taskbar.Views.BarWindows
{
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// Owns a docked window with its features: shows or hides it and closes it.
    /// </summary>
    public interface IDockWindowHandler
    {
        DockedWindow Window { get; }

        void ToggleVisibility();
        void Close();
        IList<Window> Windows();
    }
}
