using System;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Carries the new server settings.
    /// </summary>
    public class ServerSettingsChangedEventArgs : EventArgs
    {
        public ServerSettingsChangedEventArgs(ServerSettings settings)
        {
            Settings = settings;
        }

        public ServerSettings Settings { get; private set; }
    }
}
