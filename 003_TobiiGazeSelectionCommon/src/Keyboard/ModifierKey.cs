namespace Tobii.GazeSelection.Common.Keyboard
{
    /// <summary>
    /// Defines keyboard keys used for key modification like Ctrl, Shift and alike.
    /// </summary>
    public sealed class ModifierKey : KeyBase
    {
        static ModifierKey()
        {
            // AltGraph is the right Alt (0xE038), so SendKey marks it as extended.
            Shift = new ModifierKey(0x2A);
            Ctrl = new ModifierKey(0x1D);
            Alt = new ModifierKey(0x38);
            AltGraph = new ModifierKey(0xE038);
        }

        private ModifierKey(uint scanCode)
            : base(scanCode)
        {
        }

        /// <summary>
        /// Gets a representative for Shift key that can create and emulate output.
        /// </summary>
        public static ModifierKey Shift { get; private set; }

        /// <summary>
        /// Gets a representative for Ctrl key that can create and emulate output.
        /// </summary>
        public static ModifierKey Ctrl { get; private set; }

        /// <summary>
        /// Gets a representative for Alt key that can create and emulate output.
        /// </summary>
        public static ModifierKey Alt { get; private set; }

        /// <summary>
        /// Gets a representative for Alt Graph that can create and emulate output.
        /// </summary>
        public static ModifierKey AltGraph { get; private set; }
    }
}
