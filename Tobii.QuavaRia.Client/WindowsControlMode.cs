namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// How Windows control drives the mouse.
    /// </summary>
    public enum WindowsControlMode
    {
        MouseEmulation,
        GazeSelection
    }
}
