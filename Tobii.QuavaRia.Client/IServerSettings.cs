using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The server's own settings.
    /// </summary>
    public interface IServerSettings
    {
        event EventHandler<ServerSettingsChangedEventArgs> ServerSettingsChanged;

        ServerSettings GetServerSettings();
        void UpdateServerSettings(ServerSettings settings);
    }
}
