namespace Tobii.GazeSelection.Common.Keyboard
{
    /// <summary>
    /// Defines keyboard keys used for system keys.
    /// </summary>
    public sealed class SystemKey : KeyBase
    {
        static SystemKey()
        {
            Web = new SystemKey(0xE032);
            // 57445 is 0xE065, an extended code.
            Search = new SystemKey(57445);
            Mail = new SystemKey(0xE06C);
            Esc = new SystemKey(0x01);
            // PrintScreen is a four-byte code; SendKey keeps only 16 bits, and its high word
            // 0xE02A does not affect the extended check.
            PrintScreen = new SystemKey(0xE02AE037);
            Windows = new SystemKey(0xE05B);
            Application = new SystemKey(0xE05D);
        }

        private SystemKey(uint scanCode)
            : base(scanCode)
        {
        }

        /// <summary>
        /// Gets a representative for Web key that can create and emulate output.
        /// </summary>
        public static SystemKey Web { get; private set; }

        /// <summary>
        /// Gets a representative for Search key that can create and emulate output.
        /// </summary>
        public static SystemKey Search { get; private set; }

        /// <summary>
        /// Gets a representative for Mail key that can create and emulate output.
        /// </summary>
        public static SystemKey Mail { get; private set; }

        /// <summary>
        /// Gets a representative for Esc key that can create and emulate output.
        /// </summary>
        public static SystemKey Esc { get; private set; }
        
        /// <summary>
        /// Gets a representative for PrintScreen key that can create and emulate output.
        /// </summary>
        public static SystemKey PrintScreen { get; private set; }

        /// <summary>
        /// Gets a representative for Windows key that can create and emulate output.
        /// </summary>
        public static SystemKey Windows { get; private set; }

        /// <summary>
        /// Gets a representative for Application key that can create and emulate output.
        /// </summary>
        public static SystemKey Application { get; private set; }
    }
}
