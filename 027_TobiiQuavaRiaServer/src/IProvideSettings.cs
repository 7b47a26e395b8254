namespace Tobii.QuavaRia.Server
{
    using System;
    using System.Collections.ObjectModel;

    using Tobii.QuavaRia.Common.Data;
    using Tobii.QuavaRia.Common.Settings;

    /// <summary>
    /// Server side store of server, eye tracker and per-client settings, with change events for
    /// each kind.
    /// </summary>
    public interface IProvideSettings : IDisposable
    {
        /// <summary>
        /// Gets all clients.
        /// </summary>
        ReadOnlyCollection<string> Clients { get; }

        /// <summary>
        /// Gets the publicly visible clients.
        /// </summary>
        ReadOnlyCollection<string> PubliclyVisibleClients { get; }

        /// <summary>
        /// Occurs when this object has had the settings for one or more clients changed.
        /// </summary>
        event EventHandler ClientsChanged;

        /// <summary>
        /// Gets the server settings.
        /// </summary>
        /// <returns>The server settings.</returns>
        ServerSettings GetServerSettings();

        /// <summary>
        /// Gets the eye tracker settings.
        /// </summary>
        /// <returns>The eye tracker settings.</returns>
        EyeTrackerSettings GetEyeTrackerSettings();

        /// <summary>
        /// Gets the client settings.
        /// </summary>
        /// <param name="clientName">Name of the client.</param>
        /// <returns>The client settings.</returns>
        ClientSettings GetClientSettings(string clientName);

        /// <summary>
        /// Updates timestamp in client settings to current time if client has recorded settings
        /// </summary>
        /// <param name="clientName">Name of the client</param>
        void TouchClientSettings(string clientName);

        /// <summary>
        /// Occurs when the server settings has been changed.
        /// </summary>
        event EventHandler<ServerSettingsChangedEventArgs> ServerSettingsChanged;

        /// <summary>
        /// Occurs when the eye tracker settings has been changed.
        /// </summary>
        event EventHandler<EyeTrackerSettingsChangedEventArgs> EyeTrackerSettingsChanged;

        /// <summary>
        /// Occurs when the client settings has been changed.
        /// </summary>
        event EventHandler<ClientSettingsChangedEventArgs> ClientSettingsChanged;

        /// <summary>
        /// Updates the specified server settings.
        /// </summary>
        /// <param name="settings">The server settings.</param>
        void Update(ServerSettings settings);

        /// <summary>
        /// Updates the specified eye tracker settings.
        /// </summary>
        /// <param name="settings">The eye tracker settings.</param>
        void Update(EyeTrackerSettings settings);

        /// <summary>
        /// Updates the specified client settings.
        /// </summary>
        /// <param name="clientName">Name of the client.</param>
        /// <param name="settings">The client settings.</param>
        void Update(string clientName, ClientSettings settings);

        /// <summary>
        /// Saves the settings to disk.
        /// </summary>
        void SaveSettings();
    }
}
