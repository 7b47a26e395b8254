using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// A client's settings changed.
    /// </summary>
    public class ClientSettingsChangedEventArgs : EventArgs
    {
        public ClientSettingsChangedEventArgs(string clientName, ClientSettings settings)
        {
            ClientName = clientName;
            Settings = settings;
        }

        public string ClientName { get; private set; }
        public ClientSettings Settings { get; private set; }
    }
}
