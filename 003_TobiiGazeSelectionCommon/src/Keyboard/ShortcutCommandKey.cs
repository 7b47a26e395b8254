/*
 * Holds a set of keys that are pressed together as a single shortcut. The static instances
 * ModeChange and SelectWordLeft are built once in the static constructor. SelectWordLeft is
 * Ctrl+Shift+Left.
 */
namespace Tobii.GazeSelection.Common.Keyboard
{
    public sealed class ShortcutCommandKey
    {
        private readonly KeyBase[] _pressKeys;

        static ShortcutCommandKey()
        {
            ModeChange = new ShortcutCommandKey(new KeyBase[] { ModifierKey.Alt, new KeyBase(41) });
            SelectWordLeft = new ShortcutCommandKey(new KeyBase[] { ModifierKey.Ctrl, ModifierKey.Shift, NavigationKey.Left });
        }

        public ShortcutCommandKey(KeyBase[] pressKeys)
        {
            _pressKeys = pressKeys;
        }

        public ShortcutCommandKey()
        {
            // With no keys given, the shortcut holds a single NoKey rather than an empty array.
            _pressKeys = new KeyBase[] { KeyBase.NoKey };
        }

        public static ShortcutCommandKey ModeChange { get; private set; }
        public static ShortcutCommandKey SelectWordLeft { get; private set; }

        /// <summary>
        /// Returns the stored array itself, so a caller that writes into it changes the shortcut
        /// for every user, including the shared static instances.
        /// </summary>
        public KeyBase[] GetPressKeys()
        {
            return _pressKeys;
        }
    }
}
