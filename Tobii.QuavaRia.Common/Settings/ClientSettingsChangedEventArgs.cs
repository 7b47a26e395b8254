using System;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Carries a client's new settings.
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
