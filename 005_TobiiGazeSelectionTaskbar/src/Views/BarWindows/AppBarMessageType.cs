namespace Tobii.GazeSelection.Taskbar.Views.BarWindows
{
    /// <summary>
    /// The app bar notifications the shell sends to a registered bar.
    /// </summary>
    public enum AppBarMessageType
    {
        PosChanged,
        FullScreenAppOpened,
        FullScreenAppClosed
    }
}
