namespace Tobii.GazeSelection.Common.Keyboard
{
    /// <summary>
    /// Defines keyboard key with support for numeric keys
    /// </summary>
    public sealed class NumericKey : KeyBase
    {
        static NumericKey()
        {
            // Numpad scan codes; they type digits only with Num Lock on, which
            // CreateSequenceFrom(KeyBase) ensures.
            One = new NumericKey(0x4F);
            Two = new NumericKey(0x50);
            Three = new NumericKey(0x51);
            Four = new NumericKey(0x4B);
            Five = new NumericKey(0x4C);
            Six = new NumericKey(0x4D);
            Seven = new NumericKey(0x47);
            Eight = new NumericKey(0x48);
            Nine = new NumericKey(0x49);
            // Zero (0x52) is the same scan code AddNumber uses for digit 0.
            Zero = new NumericKey(0x52);
        }

        private NumericKey(uint scanCode)
            : base(scanCode)
        {
        }

        /// <summary>
        /// Gets a representative for 1 key that can create and emulate output.
        /// </summary>
        public static NumericKey One { get; private set; }

        /// <summary>
        /// Gets a representative for 2 key that can create and emulate output.
        /// </summary>
        public static NumericKey Two { get; private set; }

        /// <summary>
        /// Gets a representative for 3 key that can create and emulate output.
        /// </summary>
        public static NumericKey Three { get; private set; }

        /// <summary>
        /// Gets a representative for 4 key that can create and emulate output.
        /// </summary>
        public static NumericKey Four { get; private set; }

        /// <summary>
        /// Gets a representative for 5 key that can create and emulate output.
        /// </summary>
        public static NumericKey Five { get; private set; }

        /// <summary>
        /// Gets a representative for 6 key that can create and emulate output.
        /// </summary>
        public static NumericKey Six { get; private set; }

        /// <summary>
        /// Gets a representative for 7 key that can create and emulate output.
        /// </summary>
        public static NumericKey Seven { get; private set; }

        /// <summary>
        /// Gets a representative for 8 key that can create and emulate output.
        /// </summary>
        public static NumericKey Eight { get; private set; }

        /// <summary>
        /// Gets a representative for 9 key that can create and emulate output.
        /// </summary>
        public static NumericKey Nine { get; private set; }

        /// <summary>
        /// Gets a representative for 0 key that can create and emulate output.
        /// </summary>
        public static NumericKey Zero { get; private set; }
    }
}
