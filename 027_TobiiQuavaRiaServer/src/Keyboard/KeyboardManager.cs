namespace Tobii.QuavaRia.Server.Keyboard
{
    using System;

    using Tobii.QuavaRia.Common.Data;

    /// <summary>
    /// Passes the clients' requests to show or hide the on-screen keyboard to whoever shows it.
    /// </summary>
    public class KeyboardManager : IKeyboardManager
    {
        public event EventHandler<ShowKeyboardRequestedArgs> ShowKeyboardRequested;

        public event EventHandler HideKeyboardRequested;

        public void ShowKeyboard(WindowsControlKeyboardDockSide? dock, bool closeOnEnterClick)
        {
            EventHandler<ShowKeyboardRequestedArgs> handler = ShowKeyboardRequested;
            if (handler != null)
            {
                handler(this, new ShowKeyboardRequestedArgs(dock, closeOnEnterClick));
            }
        }

        public void HideKeyboard()
        {
            EventHandler handler = HideKeyboardRequested;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
