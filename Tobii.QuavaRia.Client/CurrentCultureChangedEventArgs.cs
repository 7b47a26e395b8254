using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The server's user interface culture changed.
    /// </summary>
    public class CurrentCultureChangedEventArgs : EventArgs
    {
    }
}
