namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// How Windows Control operates the desktop.
    /// </summary>
    public enum WindowsControlMode
    {
        MouseEmulation,
        MouseControl,
        GazeSelection
    }
}
