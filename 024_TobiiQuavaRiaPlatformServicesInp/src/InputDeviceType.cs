namespace Tobii.QuavaRia.PlatformServices.Input
{
    /// <summary>
    /// The kinds of input devices.
    /// </summary>
    public enum InputDeviceType
    {
        /// <summary>
        /// Device type not known.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The keyboard, read through the low-level keyboard hook.
        /// </summary>
        Keyboard,

        /// <summary>
        /// The mouse.
        /// </summary>
        Mouse,

        /// <summary>
        /// A switch: a DirectInput game controller or the keyboard switch emulator.
        /// </summary>
        Switch
    }
}
