using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.QuavaRia.Client.Services;
using Tobii.QuavaRia.Common.ServiceContracts;
using Common = Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The server's settings as this client sees them: the current user profile, all profiles,
    /// this client, all clients and the server's own settings. Every call goes to the server.
    /// </summary>
    public static class Settings
    {
        private static readonly CurrentUserSettings _currentUser = new CurrentUserSettings();
        private static readonly AllUsersSettings _allUsers = new AllUsersSettings();
        private static readonly CurrentClientSettings _currentClient = new CurrentClientSettings();
        private static readonly AllClientsSettings _allClients = new AllClientsSettings();
        private static readonly ServerSettingsAccess _serverSettings = new ServerSettingsAccess();

        public static ICurrentUserSettings CurrentUser
        {
            get { return _currentUser; }
        }

        public static IAllUsersSettings AllUsers
        {
            get { return _allUsers; }
        }

        public static ICurrentClientSettings CurrentClient
        {
            get { return _currentClient; }
        }

        public static IAllClientsSettings AllClients
        {
            get { return _allClients; }
        }

        public static IServerSettings ServerSettings
        {
            get { return _serverSettings; }
        }

        internal static void OnServerEvent(EyeControlServiceEventId eventId, object[] args)
        {
            switch (eventId)
            {
                case EyeControlServiceEventId.UserProfileSwitched:
                    TecClient.Raise(_currentUser.UserProfileSwitchedHandler, new UserProfileSwitchedEventArgs((string)args[0]));
                    break;
                case EyeControlServiceEventId.UserProfileChanged:
                    var name = (string)args[0];
                    var changeType = args[1].ToString();
                    var e = new UserProfileChangedEventArgs(name,
                        changeType == "Added" ? UserProfileChangeType.Added
                        : changeType == "Removed" ? UserProfileChangeType.Removed
                        : UserProfileChangeType.Modified);
                    TecClient.Raise(e.ChangeType == UserProfileChangeType.Added ? _allUsers.ProfileAddedHandler
                        : e.ChangeType == UserProfileChangeType.Removed ? _allUsers.ProfileRemovedHandler
                        : _allUsers.ProfileModifiedHandler, e);
                    if (e.ChangeType == UserProfileChangeType.Modified)
                    {
                        TecClient.Raise(_currentUser.UserProfileChangedHandler, e);
                    }
                    break;
                case EyeControlServiceEventId.ClientEyeTrackerSettingsChanged:
                    TecClient.Raise(_allUsers.ClientInteractionSettingsChangedHandler,
                        new ClientInteractionSettingsChangedEventArgs((string)args[0], (string)args[1]));
                    break;
                case EyeControlServiceEventId.ClientsChanged:
                    var handler = _allClients.RegisteredClientsChangedHandler;
                    if (handler != null)
                    {
                        handler(null, EventArgs.Empty);
                    }
                    break;
                case EyeControlServiceEventId.ClientSettingsChanged:
                    TecClient.Raise(_allClients.ClientSettingsChangedHandler,
                        new ClientSettingsChangedEventArgs((string)args[0], DataMapper.Map<ClientSettings>(args[1])));
                    break;
                case EyeControlServiceEventId.ServerSettingsChanged:
                    TecClient.Raise(_serverSettings.ServerSettingsChangedHandler,
                        new ServerSettingsChangedEventArgs(DataMapper.Map<Client.ServerSettings>(args[0])));
                    break;
            }
        }

        private class CurrentUserSettings : ICurrentUserSettings
        {
            internal EventHandler<UserProfileSwitchedEventArgs> UserProfileSwitchedHandler;
            internal EventHandler<UserProfileChangedEventArgs> UserProfileChangedHandler;

            public event EventHandler<UserProfileSwitchedEventArgs> UserProfileSwitched
            {
                add { UserProfileSwitchedHandler += value; }
                remove { UserProfileSwitchedHandler -= value; }
            }

            public event EventHandler<UserProfileChangedEventArgs> UserProfileChanged
            {
                add { UserProfileChangedHandler += value; }
                remove { UserProfileChangedHandler -= value; }
            }

            public string Name
            {
                get { return TecClient.Call(s => s.CurrentUserProfileName); }
            }

            public UserProfile GetProfile()
            {
                return DataMapper.Map<UserProfile>(TecClient.Call(s => s.CurrentUserProfile));
            }

            public void UpdateProfile(UserProfile profile)
            {
                _allUsers.UpdateProfile(Name, profile);
            }

            public void SwitchTo(string userProfileName)
            {
                TecClient.Call(s => s.CurrentUserProfileName = userProfileName);
            }

            public InteractionSettings GetClientInteractionSettings(string clientName)
            {
                return _allUsers.GetClientInteractionSettings(Name, clientName);
            }

            public void UpdateClientInteractionSettings(string clientName, InteractionSettings settings)
            {
                _allUsers.UpdateClientInteractionSettings(Name, clientName, settings);
            }

            public IDictionary<string, string> GetClientPropertyStore()
            {
                var name = Name;
                return DataMapper.Map<Dictionary<string, string>>(TecClient.Call(s => s.GetClientPropertyStore(name)));
            }

            public void UpdateClientPropertyStore(IDictionary<string, string> properties)
            {
                var name = Name;
                var store = DataMapper.Map<Common.Settings.ClientPropertyCollection>(properties);
                TecClient.Call(s => s.UpdateClientPropertyStore(name, store));
            }
        }

        private class AllUsersSettings : IAllUsersSettings
        {
            internal EventHandler<UserProfileChangedEventArgs> ProfileAddedHandler;
            internal EventHandler<UserProfileChangedEventArgs> ProfileRemovedHandler;
            internal EventHandler<UserProfileChangedEventArgs> ProfileModifiedHandler;
            internal EventHandler<ClientInteractionSettingsChangedEventArgs> ClientInteractionSettingsChangedHandler;

            public event EventHandler<UserProfileChangedEventArgs> ProfileAdded
            {
                add { ProfileAddedHandler += value; }
                remove { ProfileAddedHandler -= value; }
            }

            public event EventHandler<UserProfileChangedEventArgs> ProfileRemoved
            {
                add { ProfileRemovedHandler += value; }
                remove { ProfileRemovedHandler -= value; }
            }

            public event EventHandler<UserProfileChangedEventArgs> ProfileModified
            {
                add { ProfileModifiedHandler += value; }
                remove { ProfileModifiedHandler -= value; }
            }

            public event EventHandler<ClientInteractionSettingsChangedEventArgs> ClientInteractionSettingsChanged
            {
                add { ClientInteractionSettingsChangedHandler += value; }
                remove { ClientInteractionSettingsChangedHandler -= value; }
            }

            public IList<string> RegisteredProfiles
            {
                get { return TecClient.Call(s => s.UserProfileNames).ToList(); }
            }

            public void AddProfile(string name, string basedOnProfile)
            {
                TecClient.Call(s => s.AddUserProfile(name, basedOnProfile));
            }

            public void RemoveProfile(string name)
            {
                TecClient.Call(s => s.RemoveUserProfile(name));
            }

            public UserProfile GetProfile(string name)
            {
                return DataMapper.Map<UserProfile>(TecClient.Call(s => s.GetUserProfile(name)));
            }

            /// <summary>
            /// The server's profile with the client's values written over it, so what the
            /// client does not know of stays as it is.
            /// </summary>
            public void UpdateProfile(string name, UserProfile profile)
            {
                var settings = TecClient.Call(s => s.GetUserProfile(name));
                DataMapper.MapOnto(profile, settings);
                TecClient.Call(s => s.UpdateUserProfile(name, settings));
            }

            public InteractionSettings GetClientInteractionSettings(string userProfileName, string clientName)
            {
                return DataMapper.Map<InteractionSettings>(TecClient.Call(s => s.GetClientInteractionSettings(userProfileName, clientName)));
            }

            public void UpdateClientInteractionSettings(string userProfileName, string clientName, InteractionSettings settings)
            {
                var mapped = TecClient.Call(s => s.GetClientInteractionSettings(userProfileName, clientName)) ?? new Common.Settings.InteractionSettings();
                DataMapper.MapOnto(settings, mapped);
                TecClient.Call(s => s.UpdateClientInteractionSettings(userProfileName, clientName, mapped));
            }
        }

        private class CurrentClientSettings : ICurrentClientSettings
        {
            public ClientSettings GetSettings()
            {
                return DataMapper.Map<ClientSettings>(TecClient.Call(s => s.GetClientSettings(TecClient.ClientName)));
            }

            public void UpdateSettings(ClientSettings settings)
            {
                var mapped = TecClient.Call(s => s.GetClientSettings(TecClient.ClientName));
                DataMapper.MapOnto(settings, mapped);
                TecClient.Call(s => s.UpdateClientSettings(TecClient.ClientName, mapped));
            }
        }

        private class AllClientsSettings : IAllClientsSettings
        {
            internal EventHandler RegisteredClientsChangedHandler;
            internal EventHandler<ClientSettingsChangedEventArgs> ClientSettingsChangedHandler;

            public event EventHandler RegisteredClientsChanged
            {
                add { RegisteredClientsChangedHandler += value; }
                remove { RegisteredClientsChangedHandler -= value; }
            }

            public event EventHandler<ClientSettingsChangedEventArgs> ClientSettingsChanged
            {
                add { ClientSettingsChangedHandler += value; }
                remove { ClientSettingsChangedHandler -= value; }
            }

            public IList<string> PubliclyVisibleClients
            {
                get { return TecClient.Call(s => s.PubliclyVisibleClients).ToList(); }
            }
        }

        private class ServerSettingsAccess : IServerSettings
        {
            internal EventHandler<ServerSettingsChangedEventArgs> ServerSettingsChangedHandler;

            public event EventHandler<ServerSettingsChangedEventArgs> ServerSettingsChanged
            {
                add { ServerSettingsChangedHandler += value; }
                remove { ServerSettingsChangedHandler -= value; }
            }

            public Client.ServerSettings GetServerSettings()
            {
                return DataMapper.Map<Client.ServerSettings>(TecClient.Call(s => s.GetServerSettings()));
            }

            public void UpdateServerSettings(Client.ServerSettings settings)
            {
                var mapped = TecClient.Call(s => s.GetServerSettings());
                DataMapper.MapOnto(settings, mapped);
                TecClient.Call(s => s.UpdateServerSettings(mapped));
            }
        }
    }
}
