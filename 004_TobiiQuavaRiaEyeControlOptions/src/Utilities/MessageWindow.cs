/*
 * Hidden native window whose handle receives Windows messages and raises MessageReceived for each
 * one before default processing. Exceptions from handlers are swallowed so the default window
 * procedure still runs. Dispose destroys the handle.
 */
namespace Tobii.QuavaRia.EyeControlOptions.Utilities
{
    using System;
    using System.Windows.Forms;

    public sealed class NativeMessageEventArgs : EventArgs
    {
        public NativeMessageEventArgs(Message message)
        {
            Message = message;
        }

        public Message Message { get; private set; }
    }

    public sealed class MessageWindow : NativeWindow, INativeMessageProvider, IDisposable
    {
        public MessageWindow()
        {
            // Create the message window with default style
            var cp = new CreateParams();
            CreateHandle(cp);
        }

        public IntPtr NativeHandle
        {
            get
            {
                return Handle;
            }
        }

        public event EventHandler<NativeMessageEventArgs> MessageReceived;

        protected override void WndProc(ref Message m)
        {            
            try
            {
                var temp = MessageReceived;
                if (temp != null)
                {
                    // Message is a struct, so handlers receive a copy; setting its Result there
                    // does not change the message passed on to base.WndProc.
                    temp(this, new NativeMessageEventArgs(m));
                }
            }
            catch
            {
            }

            base.WndProc(ref m);
        }

        public void Dispose()
        {
            DestroyHandle();
        }
    }
}
