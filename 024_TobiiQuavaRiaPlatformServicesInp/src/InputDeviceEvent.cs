namespace Tobii.QuavaRia.PlatformServices.Input
{
    /// <summary>
    /// The kinds of events an input device raises.
    /// </summary>
    public enum InputDeviceEvent
    {
        /// <summary>
        /// A key or button was pressed.
        /// </summary>
        ButtonDown,

        /// <summary>
        /// A key or button was released.
        /// </summary>
        ButtonUp,

        /// <summary>
        /// A filtered click.
        /// </summary>
        ButtonClick,

        /// <summary>
        /// The pointer moved.
        /// </summary>
        Move
    }
}
