using System;
using System.Windows.Input;

namespace ZalreRia.SharedComponents.Utilities
{
    public class LowLevelKeyboardEventArgs : EventArgs
    {
        public LowLevelKeyboardEventArgs(Key key, KeyMessage keyMessage, bool injected)
        {
            Key = key;
            KeyMessage = keyMessage;
            Injected = injected;
        }

        public Key Key { get; private set; }

        public KeyMessage KeyMessage { get; private set; }

        /// <summary>
        /// True when the event was sent by a program (SendInput), not by a keyboard.
        /// </summary>
        public bool Injected { get; private set; }
    }
}
