namespace Tobii.GazeSelection.Common.Keyboard
{
    public static class KeysExtensions
    {
        public static bool IsToggled(this System.Windows.Forms.Keys key)
        {
            // Bit 0 of GetKeyState is the toggle state.
            return (NativeMethods.GetKeyState((int)key) & 1) == 1;
        }

        public static bool IsDown(this System.Windows.Forms.Keys key)
        {
            // Bit 7 (0x80) is set while the key is held down.
            return (NativeMethods.GetKeyState((int)key) & 128) == 128;
        }
    }
}
