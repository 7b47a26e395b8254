/*
 * Carries one key-code send: the sending object, the WPF Key, the KeyMessage, and whether sticky
 * keys should be released afterwards. All values are set once in the constructor and cannot change
 * later.
 */
namespace Tobii.GazeSelection.Keyboard.Model
{
    using System;
    using System.Windows.Input;
    using ZalreRia.SharedComponents.Utilities;

    public class KeyCodeSentEventArgs : EventArgs
    {
        public KeyCodeSentEventArgs(object sender, Key key, KeyMessage keyEvent, bool shouldReleaseStickyKeys)
        {
            this.Sender = sender;
            this.Key = key;
            this.KeyEvent = keyEvent;
            this.ShouldReleaseStickyKeys = shouldReleaseStickyKeys;
        }

        public bool ShouldReleaseStickyKeys { get; private set; }

        public object Sender { get; private set; }

        public Key Key { get; private set; }

        public KeyMessage KeyEvent { get; private set; }
    }
}
