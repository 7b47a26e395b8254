namespace Tobii.GazeSelection.Common.Keyboard
{
    /// <summary>
    /// Defines keyboard keys with support for function keys F1 - F12.
    /// </summary>
    public sealed class FunctionKey : KeyBase
    {
        /// <summary>
        /// Scan codes for F1 to F10 are consecutive (59 to 68); F11 and F12 jump to 87 and 88, so
        /// they cannot be derived by offset from F1.
        /// </summary>
        static FunctionKey()
        {
            F1 = new FunctionKey(59);
            F2 = new FunctionKey(60);
            F3 = new FunctionKey(61);
            F4 = new FunctionKey(62);
            F5 = new FunctionKey(63);
            F6 = new FunctionKey(64);
            F7 = new FunctionKey(65);
            F8 = new FunctionKey(66);
            F9 = new FunctionKey(67);
            F10 = new FunctionKey(68);
            F11 = new FunctionKey(87);
            F12 = new FunctionKey(88);
        }

        /// <summary>
        /// Private so that only the twelve static instances exist.
        /// </summary>
        private FunctionKey(uint scanCode)
            : base(scanCode)
        {
        }

        /// <summary>
        /// Gets a representative for F1 key that can create and emulate output.
        /// </summary>
        public static FunctionKey F1 { get; private set; }

        /// <summary>
        /// Gets a representative for F2 key that can create and emulate output.
        /// </summary>
        public static FunctionKey F2 { get; private set; }

        /// <summary>
        /// Gets a representative for F3 key that can create and emulate output.
        /// </summary>
        public static FunctionKey F3 { get; private set; }

        /// <summary>
        /// Gets a representative for F4 key that can create and emulate output.
        /// </summary>
        public static FunctionKey F4 { get; private set; }

        /// <summary>
        /// Gets a representative for F5 key that can create and emulate output.
        /// </summary>
        public static FunctionKey F5 { get; private set; }

        /// <summary>
        /// Gets a representative for F6 key that can create and emulate output.
        /// </summary>
        public static FunctionKey F6 { get; private set; }

        /// <summary>
        /// Gets a representative for F7 key that can create and emulate output.
        /// </summary>
        public static FunctionKey F7 { get; private set; }

        /// <summary>
        /// Gets a representative for F8 key that can create and emulate output.
        /// </summary>
        public static FunctionKey F8 { get; private set; }

        /// <summary>
        /// Gets a representative for F9 key that can create and emulate output.
        /// </summary>
        public static FunctionKey F9 { get; private set; }

        /// <summary>
        /// Gets a representative for F10 key that can create and emulate output.
        /// </summary>
        public static FunctionKey F10 { get; private set; }

        /// <summary>
        /// Gets a representative for F11 key that can create and emulate output.
        /// </summary>
        public static FunctionKey F11 { get; private set; }

        /// <summary>
        /// Gets a representative for F12 key that can create and emulate output.
        /// </summary>
        public static FunctionKey F12 { get; private set; }
    }
}
