/*
 * Pairs a key combination that is pressed together with one further key. BackspaceWord pairs the
 * select-word-left shortcut with Backspace. The parameterless constructor gives a shortcut holding
 * only NoKey plus a KeyBase built from scan code 0.
 */
namespace Tobii.GazeSelection.Common.Keyboard
{
    public sealed class ActionsKey
    {
        static ActionsKey()
        {
            BackspaceWord = new ActionsKey( ShortcutCommandKey.SelectWordLeft, EditingKey.Backspace );
        }
        public ActionsKey( ShortcutCommandKey shortcutCommandKey, KeyBase additionKey)
        {
            ShortcutCommandKeyKey = shortcutCommandKey;
            AdditionKey = additionKey;
        }
        public ActionsKey()
        {
            ShortcutCommandKeyKey = new ShortcutCommandKey();
            AdditionKey = new KeyBase(0);
        }

        public static ActionsKey BackspaceWord { get; private set; }

        public ShortcutCommandKey ShortcutCommandKeyKey { get; private set; }
        public KeyBase AdditionKey { get; private set; }
    }
}
