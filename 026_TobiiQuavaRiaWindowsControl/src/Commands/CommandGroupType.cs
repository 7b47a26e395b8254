namespace Tobii.QuavaRia.WindowsControl.Commands
{
    /// <summary>
    /// The kinds of command groups of the control bar.
    /// </summary>
    public enum CommandGroupType
    {
        /// <summary>
        /// The mouse button that clicks.
        /// </summary>
        Button,

        /// <summary>
        /// The click method.
        /// </summary>
        Method
    }
}
