using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// A server window was shown or hidden.
    /// </summary>
    public class VisibilityChangedEventArgs : EventArgs
    {
        public VisibilityChangedEventArgs(bool isVisible)
        {
            IsVisible = isVisible;
        }

        public bool IsVisible { get; private set; }
    }
}
