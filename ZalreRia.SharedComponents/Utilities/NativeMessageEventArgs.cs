using System;
using System.Windows.Forms;

namespace ZalreRia.SharedComponents.Utilities
{
    public sealed class NativeMessageEventArgs : EventArgs
    {
        public NativeMessageEventArgs(Message message)
        {
            Message = message;
        }

        public Message Message { get; private set; }
    }
}
