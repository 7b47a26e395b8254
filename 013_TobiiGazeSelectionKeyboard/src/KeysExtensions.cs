/*
 * Reads a key's native state: IsToggled tests the lowest bit of the value, and IsDown tests the
 * bit worth 128.
 */
using System.Windows.Forms;

namespace Tobii.GazeSelection.Keyboard
{
    public static class KeysExtensions
    {
        public static bool IsToggled(this Keys key)
        {
            return (NativeMethods.GetKeyState((int)key) & 1) == 1;
        }

        public static bool IsDown(this Keys key)
        {
            return (NativeMethods.GetKeyState((int)key) & 128) == 128;
        }
    }
}
