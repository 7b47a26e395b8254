namespace Tobii.GazeSelection.Tasks.Shortcuts.View
{
    /// <summary>
    /// The screen side the shortcuts panel opens on, next to the docked taskbar.
    /// </summary>
    public enum ShortcutsPanelSide
    {
        Left,
        Right
    }
}
