namespace Tobii.QuavaRia.WindowsControl.Commands
{
    /// <summary>
    /// Control bar items that are not commands.
    /// </summary>
    public enum ControlbarMenuItems
    {
        /// <summary>
        /// The plus sign between the button and the method groups.
        /// </summary>
        AddSign
    }
}
