using System.Collections.Generic;
using ZalreRia.SharedComponents.IO.Keyboard;
using ZalreRia.SharedComponents.Shortcuts.Predefined;

namespace ZalreRia.SharedComponents.Shortcuts.Executers.Predefined
{
    using Key = System.Windows.Input.Key;

    /// <summary>
    /// Runs predefined shortcuts by pressing their key combinations. Subclasses take the actions of
    /// their product and pass the rest to this one.
    /// </summary>
    public class PredefinedShortcutExecuter : IShortcutExecuter
    {
        private readonly IKeyboard _keyboard;
        private readonly Dictionary<IPredefinedAction, Key[]> _keyCombinations;

        public PredefinedShortcutExecuter(IKeyboard keyboard)
        {
            _keyboard = keyboard;
            _keyCombinations = new Dictionary<IPredefinedAction, Key[]>
            {
                { PredefinedAction.Copy, new[] { Key.LeftCtrl, Key.C } },
                { PredefinedAction.Cut, new[] { Key.LeftCtrl, Key.X } },
                { PredefinedAction.Paste, new[] { Key.LeftCtrl, Key.V } },
                { PredefinedAction.Undo, new[] { Key.LeftCtrl, Key.Z } },
                { PredefinedAction.SelectAll, new[] { Key.LeftCtrl, Key.A } },
                { PredefinedAction.Charms, new[] { Key.LWin, Key.C } },
                { PredefinedAction.Cortana, new[] { Key.LWin, Key.S } }
            };
        }

        public bool Execute(IShortcut shortcut)
        {
            var predefinedShortcut = shortcut as PredefinedShortcut;
            return predefinedShortcut != null && Execute(predefinedShortcut.Action);
        }

        /// <summary>
        /// Cancel does nothing and counts as run; an action without keys is not run.
        /// </summary>
        public virtual bool Execute(IPredefinedAction action)
        {
            if (action == PredefinedAction.Cancel)
            {
                return true;
            }

            Key[] keys;
            if (!_keyCombinations.TryGetValue(action, out keys))
            {
                return false;
            }

            _keyboard.PressCombination(keys);
            return true;
        }
    }
}
