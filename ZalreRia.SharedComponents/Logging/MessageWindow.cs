using System;
using System.Windows.Forms;
using ZalreRia.SharedComponents.Utilities;

namespace ZalreRia.SharedComponents.Logging
{
    /// <summary>
    /// A hidden window that reports every message sent to it, such as WM_CLOSE from an installer or
    /// WM_DEVICECHANGE when a USB device comes or goes.
    /// </summary>
    public sealed class MessageWindow : NativeWindow, INativeMessageProvider, IDisposable
    {
        public MessageWindow()
        {
            CreateHandle(new CreateParams { Caption = string.Empty });
        }

        public event EventHandler<NativeMessageEventArgs> MessageReceived;

        public IntPtr NativeHandle
        {
            get { return Handle; }
        }

        public void Dispose()
        {
            DestroyHandle();
        }

        protected override void WndProc(ref Message m)
        {
            try
            {
                var handler = MessageReceived;
                if (handler != null)
                {
                    handler(this, new NativeMessageEventArgs(m));
                }
            }
            catch (Exception exception)
            {
                Log.Error("A handler of a window message failed.", exception);
            }

            base.WndProc(ref m);
        }
    }
}
