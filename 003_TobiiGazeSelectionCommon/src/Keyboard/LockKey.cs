namespace Tobii.GazeSelection.Common.Keyboard
{
    /// <summary>
    /// Defines keyboard keys respresenting keys used for locking keyboard modification like - Caps Lock, Number Lock, etc.
    /// </summary>
    public sealed class LockKey : KeyBase
    {
        static LockKey()
        {
            // Number Lock (0x45) is used by KeyPressFactory around numpad and Alt+numpad input.
            CapsLock = new LockKey(0x3A);
            NumberLock = new LockKey(0x45);
            ScrollLock = new LockKey(0x46);
            NonConversion = new LockKey(0x7B);
            Conversion = new LockKey(0x79);
            // Uses scan code 0, so Send produces a zero scan code for this key.
            LatinAlphabet = new LockKey(NoKey.ScanCode);
        }

        private LockKey(uint scanCode)
            : base(scanCode)
        {
        }

        /// <summary>
        /// Gets a representative for Caps Lock key that can create and emulate output.
        /// </summary>
        public static LockKey CapsLock { get; private set; }

        /// <summary>
        /// Gets a representative for Number Lock key that can create and emulate output.
        /// </summary>
        public static LockKey NumberLock { get; private set; }

        /// <summary>
        /// Gets a representative for Scroll Lock key that can create and emulate output.
        /// </summary>
        public static LockKey ScrollLock { get; private set; }

        /// <summary>
        /// Gets a representative for Non-Conversion key that can create and emulate output.
        /// </summary>
        public static LockKey NonConversion { get; private set; }

        /// <summary>
        /// Gets a representative for Conversion key that can create and emulate output.
        /// </summary>
        public static LockKey Conversion { get; private set; }

        /// <summary>
        /// Gets a representative for Latin alphabet key that can create and emulate output.
        /// </summary>
        public static LockKey LatinAlphabet { get; private set; }
    }
}
