namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// The operation Windows Control is in the middle of, if any.
    /// </summary>
    public enum WindowsControlOperations
    {
        None,
        MovingTheWindowsControlMenu,
        Magnifying,
        Scrolling,
        Dragging
    }
}
