using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The server's user interface culture changed.
    /// </summary>
    public class CurrentCultureChangedEventArgs : EventArgs
    {
        public CurrentCultureChangedEventArgs(string cultureName)
        {
            CultureName = cultureName;
        }

        public string CultureName { get; private set; }
    }
}
