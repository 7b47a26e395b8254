namespace Tobii.QuavaRia.WindowsControl.PresentationLogic
{
    /// <summary>
    /// Why the off-screen menu closed.
    /// </summary>
    public enum OffScreenMenuCloseReason
    {
        /// <summary>
        /// A choice was made or the menu timed out.
        /// </summary>
        Normal,

        /// <summary>
        /// The menu was closed by its own logic for a reason of its own.
        /// </summary>
        Custom,

        /// <summary>
        /// The menu was opened by accident and closed without a choice.
        /// </summary>
        AccidentalActivation
    }
}
