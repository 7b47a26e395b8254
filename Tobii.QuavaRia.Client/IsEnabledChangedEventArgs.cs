using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Windows control was switched on or off.
    /// </summary>
    public class IsEnabledChangedEventArgs : EventArgs
    {
        public IsEnabledChangedEventArgs(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }

        public bool IsEnabled { get; private set; }
    }
}
