namespace ZalreRia.SharedComponents.PInvokes
{
    /// <summary>
    /// Values passed to and read from the user32 calls.
    /// </summary>
    public static class User32Types
    {
        public enum Message : uint
        {
            INPUTLANGCHANGEREQUEST = 0x0050
        }

        /// <summary>
        /// Keyboard layout names as LoadKeyboardLayout takes them: eight hex digits.
        /// </summary>
        public sealed class KeyboardLayoutName
        {
            public static readonly KeyboardLayoutName UnitedStates = new KeyboardLayoutName("00000409");

            private readonly string _name;

            private KeyboardLayoutName(string name)
            {
                _name = name;
            }

            public override string ToString()
            {
                return _name;
            }
        }
    }
}
