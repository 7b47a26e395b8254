using System;

namespace ZalreRia.SharedComponents.Utilities.Keyboard
{
    public class KeyboardTypingEventArgs : EventArgs
    {
        public KeyboardTypingEventArgs(bool isTyping)
        {
            IsTyping = isTyping;
        }

        public bool IsTyping { get; private set; }
    }
}
