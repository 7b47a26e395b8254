using System;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// A request to show the on-screen keyboard: where to dock it (null: where it was) and whether
    /// a click on its Enter key closes it.
    /// </summary>
    public class ShowKeyboardRequestedArgs : EventArgs
    {
        public ShowKeyboardRequestedArgs(WindowsControlKeyboardDockSide? dock, bool closeOnEnterClick)
        {
            Dock = dock;
            CloseOnEnterClick = closeOnEnterClick;
        }

        public WindowsControlKeyboardDockSide? Dock { get; private set; }

        public bool CloseOnEnterClick { get; private set; }
    }
}
