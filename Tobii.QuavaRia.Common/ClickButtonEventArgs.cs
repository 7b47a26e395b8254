using System;
using System.Windows.Input;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// Tells which mouse button a click (by switch or blink) stands for.
    /// </summary>
    public class ClickButtonEventArgs : EventArgs
    {
        public ClickButtonEventArgs(MouseButton button)
        {
            Button = button;
        }

        public MouseButton Button { get; private set; }
    }
}
