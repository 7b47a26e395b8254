namespace Tobii.QuavaRia.PlatformServices.Input
{
    /// <summary>
    /// What a key of the keyboard switch emulator reports about the switch.
    /// </summary>
    public enum SwitchState
    {
        /// <summary>
        /// The key is down while a switch is plugged in.
        /// </summary>
        Connected,

        /// <summary>
        /// The key is down while the switch is pressed.
        /// </summary>
        Active
    }
}
