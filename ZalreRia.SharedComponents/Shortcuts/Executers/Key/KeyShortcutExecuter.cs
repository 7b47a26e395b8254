using ZalreRia.SharedComponents.IO.Keyboard;

namespace ZalreRia.SharedComponents.Shortcuts.Executers.Key
{
    public class KeyShortcutExecuter : IShortcutExecuter
    {
        private readonly IKeyboard _keyboard;

        public KeyShortcutExecuter(IKeyboard keyboard)
        {
            _keyboard = keyboard;
        }

        public bool Execute(IShortcut shortcut)
        {
            var keyShortcut = shortcut as KeyShortcut;
            if (keyShortcut == null)
            {
                return false;
            }

            _keyboard.PressCombination(keyShortcut.Keys);
            return true;
        }
    }
}
