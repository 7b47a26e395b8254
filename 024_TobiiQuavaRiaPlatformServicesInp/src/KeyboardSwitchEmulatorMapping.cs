using System.Windows.Forms;

namespace Tobii.QuavaRia.PlatformServices.Input
{
    /// <summary>
    /// Maps a key sent by the keyboard switch emulator to the switch state it reports.
    /// </summary>
    public sealed class KeyboardSwitchEmulatorMapping
    {
        public KeyboardSwitchEmulatorMapping(Keys key, SwitchState state)
        {
            this.Key = key;
            this.State = state;
        }

        /// <summary>
        /// Gets the key the emulator sends.
        /// </summary>
        public Keys Key { get; private set; }

        /// <summary>
        /// Gets the switch state the key reports.
        /// </summary>
        public SwitchState State { get; private set; }
    }
}
