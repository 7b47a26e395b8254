using System;
using System.Collections.ObjectModel;
using System.Linq;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Utilities;
using Tobii.QuavaRia.Utilities.Serialization;
using Tobii.QuavaRia.Utilities.Settings;

namespace Tobii.QuavaRia.Server.Settings
{
    /// <summary>
    /// The server, eye tracker and client settings, kept in a settings store. A store that
    /// cannot be read starts with default settings. Getters return copies; Update stores the
    /// settings and raises the change event; SaveSettings and Dispose write the store.
    /// </summary>
    public sealed class SettingsManager : IProvideSettings
    {
        private readonly IStoreSettings _repository;
        private readonly ServerSettingsData _data;
        private readonly object _lock = new object();

        public SettingsManager(IStoreSettings repository)
        {
            if (repository == null)
                throw new ArgumentNullException("repository");

            _repository = repository;
            try
            {
                _repository.Initialize();
            }
            catch (SettingsException)
            {
                // No readable settings yet: start with the defaults.
            }
            _data = _repository.GetObject<ServerSettingsData>() ?? new ServerSettingsData();
        }

        public event EventHandler ClientsChanged;
        public event EventHandler<ServerSettingsChangedEventArgs> ServerSettingsChanged;
        public event EventHandler<EyeTrackerSettingsChangedEventArgs> EyeTrackerSettingsChanged;
        public event EventHandler<ClientSettingsChangedEventArgs> ClientSettingsChanged;

        public ReadOnlyCollection<string> Clients
        {
            get
            {
                lock (_lock)
                    return _data.ClientSettings.Keys.ToList().AsReadOnly();
            }
        }

        public ReadOnlyCollection<string> PubliclyVisibleClients
        {
            get
            {
                lock (_lock)
                    return _data.ClientSettings.Where(pair => pair.Value.PubliclyVisible).Select(pair => pair.Key).ToList().AsReadOnly();
            }
        }

        public ServerSettings GetServerSettings()
        {
            lock (_lock)
                return Copy(_data.ServerSettings);
        }

        public EyeTrackerSettings GetEyeTrackerSettings()
        {
            lock (_lock)
                return Copy(_data.EyeTrackerSettings);
        }

        public ClientSettings GetClientSettings(string clientName)
        {
            lock (_lock)
            {
                ClientSettings settings;
                return _data.ClientSettings.TryGetValue(clientName, out settings) ? Copy(settings) : new ClientSettings();
            }
        }

        public void TouchClientSettings(string clientName)
        {
            lock (_lock)
            {
                ClientSettings settings;
                if (_data.ClientSettings.TryGetValue(clientName, out settings))
                    settings.LastUsed = DateTime.UtcNow;
            }
        }

        public void Update(ServerSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");

            lock (_lock)
                _data.ServerSettings = Copy(settings);
            Raise(ServerSettingsChanged, new ServerSettingsChangedEventArgs(Copy(settings)));
        }

        public void Update(EyeTrackerSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");

            lock (_lock)
                _data.EyeTrackerSettings = Copy(settings);
            Raise(EyeTrackerSettingsChanged, new EyeTrackerSettingsChangedEventArgs(Copy(settings)));
        }

        public void Update(string clientName, ClientSettings settings)
        {
            if (string.IsNullOrEmpty(clientName))
                throw new ArgumentNullException("clientName");
            if (settings == null)
                throw new ArgumentNullException("settings");

            bool clientsChanged;
            lock (_lock)
            {
                ClientSettings old;
                clientsChanged = !_data.ClientSettings.TryGetValue(clientName, out old) || old.PubliclyVisible != settings.PubliclyVisible;
                var stored = Copy(settings);
                stored.LastUsed = DateTime.UtcNow;
                _data.ClientSettings[clientName] = stored;
            }
            Raise(ClientSettingsChanged, new ClientSettingsChangedEventArgs(clientName, Copy(settings)));
            if (clientsChanged)
                Raise(ClientsChanged, EventArgs.Empty);
        }

        public void SaveSettings()
        {
            lock (_lock)
            {
                _repository.AddObject(_data);
                _repository.Commit();
            }
        }

        public void Dispose()
        {
            SaveSettings();
        }

        private static T Copy<T>(T value)
        {
            return (T)SerializationHelper.FromXml(typeof(T), SerializationHelper.ToXml(value));
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
                handler(this, args);
        }

        private void Raise(EventHandler handler, EventArgs args)
        {
            if (handler != null)
                handler(this, args);
        }
    }
}
