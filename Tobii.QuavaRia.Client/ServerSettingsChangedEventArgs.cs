using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The server settings changed.
    /// </summary>
    public class ServerSettingsChangedEventArgs : EventArgs
    {
        public ServerSettingsChangedEventArgs(ServerSettings serverSettings)
        {
            ServerSettings = serverSettings;
        }

        public ServerSettings ServerSettings { get; private set; }
    }
}
