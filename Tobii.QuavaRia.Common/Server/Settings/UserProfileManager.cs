using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Utilities;
using Tobii.QuavaRia.Utilities.Settings;

namespace Tobii.QuavaRia.Server.Settings
{
    /// <summary>
    /// The user profiles, kept in a settings store. There is always a default profile, and the
    /// current profile always exists. Profile names compare case-insensitively. Settings handed
    /// out are copies; the Update methods store what their function returns and raise the events.
    /// SaveSettings and Dispose write the store.
    /// </summary>
    public sealed class UserProfileManager : IManageUserProfileCollection
    {
        private readonly IStoreSettings _repository;
        private readonly IErrorReportingService _errorReportingService;
        private readonly UserProfileData _data;
        private readonly object _lock = new object();

        public UserProfileManager(IStoreSettings repository, IErrorReportingService errorReportingService)
        {
            if (repository == null)
                throw new ArgumentNullException("repository");
            if (errorReportingService == null)
                throw new ArgumentNullException("errorReportingService");

            _repository = repository;
            _errorReportingService = errorReportingService;
            try
            {
                _repository.Initialize();
            }
            catch (SettingsException ex)
            {
                _errorReportingService.LogInfo("No user profiles could be read; starting with the default profile.", ex);
            }

            var data = _repository.GetObject<UserProfileData>();
            _data = new UserProfileData();
            if (data != null)
            {
                foreach (var pair in data.UserProfiles)
                    _data.UserProfiles[pair.Key] = pair.Value;
                _data.CurrentUserProfileName = data.CurrentUserProfileName;
            }

            if (!_data.UserProfiles.ContainsKey(PathsAndConstants.DefaultUserProfileName))
                _data.UserProfiles.Add(PathsAndConstants.DefaultUserProfileName, new UserProfileDataContainer());
            if (string.IsNullOrEmpty(_data.CurrentUserProfileName) || !_data.UserProfiles.ContainsKey(_data.CurrentUserProfileName))
                _data.CurrentUserProfileName = PathsAndConstants.DefaultUserProfileName;
        }

        public event EventHandler<UserProfileChangedEventArgs> UserProfileChanged;
        public event EventHandler<UserProfileSwitchedEventArgs> UserProfileSwitched;
        public event EventHandler<NewUserProfileCreatedEventArgs> NewUserProfileCreated;
        public event EventHandler<ClientInteractionSettingsChangedEventArgs> ClientInteractionSettingsChanged;
        public event EventHandler<ClientPropertyStoreChangedEventArgs> ClientPropertyStoreChanged;

        public IList<string> UserProfileNames
        {
            get
            {
                lock (_lock)
                    return _data.UserProfiles.Keys.ToList();
            }
        }

        /// <summary>
        /// Setting an unknown name throws ArgumentException.
        /// </summary>
        public string CurrentUserProfileName
        {
            get
            {
                lock (_lock)
                    return _data.CurrentUserProfileName;
            }
            set
            {
                string name;
                lock (_lock)
                {
                    name = GetContainerEntry(value).Key;
                    if (name == _data.CurrentUserProfileName)
                        return;
                    _data.CurrentUserProfileName = name;
                }
                _errorReportingService.LogInfoFormat("Switched to user profile '{0}'.", name);
                Raise(UserProfileSwitched, new UserProfileSwitchedEventArgs(name));
            }
        }

        public IManageUserProfile GetCurrentUserProfile()
        {
            lock (_lock)
                return GetUserProfile(_data.CurrentUserProfileName);
        }

        /// <summary>
        /// Throws ArgumentException for an unknown name.
        /// </summary>
        public IManageUserProfile GetUserProfile(string userProfileName)
        {
            lock (_lock)
            {
                var entry = GetContainerEntry(userProfileName);
                return new ManagedUserProfile(entry.Key, (UserProfileDataContainer)entry.Value.Clone());
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the name is not set or the profile to base the
        /// new one on does not exist. The new profile gets its own calibration file name.
        /// </summary>
        public IManageUserProfile AddUserProfile(string userProfileName, string basedOn)
        {
            if (string.IsNullOrEmpty(userProfileName))
                throw new InvalidOperationException("A user profile needs a name.");

            UserProfileDataContainer container;
            lock (_lock)
            {
                if (_data.UserProfiles.ContainsKey(userProfileName))
                    return null;

                if (basedOn == null)
                {
                    container = new UserProfileDataContainer();
                }
                else
                {
                    UserProfileDataContainer source;
                    if (!_data.UserProfiles.TryGetValue(basedOn, out source))
                        throw new InvalidOperationException(string.Format("The user profile '{0}' to base '{1}' on does not exist.", basedOn, userProfileName));
                    container = (UserProfileDataContainer)source.Clone();
                    container.UserProfile.CalibrationFileName = new UserProfile().CalibrationFileName;
                }
                _data.UserProfiles.Add(userProfileName, container);
            }

            _errorReportingService.LogInfoFormat("Added user profile '{0}', based on '{1}'.", userProfileName, basedOn);
            Raise(NewUserProfileCreated, new NewUserProfileCreatedEventArgs((UserProfileDataContainer)container.Clone(), basedOn));
            Raise(UserProfileChanged, new UserProfileChangedEventArgs(userProfileName, UserProfileChangeType.Added));
            return new ManagedUserProfile(userProfileName, (UserProfileDataContainer)container.Clone());
        }

        /// <summary>
        /// Does nothing for an unknown name; throws InvalidOperationException for the current or
        /// the default profile.
        /// </summary>
        public void RemoveUserProfile(string userProfileName)
        {
            string name;
            lock (_lock)
            {
                name = _data.UserProfiles.Keys.FirstOrDefault(key => _data.UserProfiles.Comparer.Equals(key, userProfileName));
                if (name == null)
                    return;
                if (IsSameName(name, _data.CurrentUserProfileName))
                    throw new InvalidOperationException(string.Format("The current user profile '{0}' cannot be removed.", name));
                if (IsSameName(name, PathsAndConstants.DefaultUserProfileName))
                    throw new InvalidOperationException("The default user profile cannot be removed.");
                _data.UserProfiles.Remove(name);
            }

            _errorReportingService.LogInfoFormat("Removed user profile '{0}'.", name);
            Raise(UserProfileChanged, new UserProfileChangedEventArgs(name, UserProfileChangeType.Removed));
        }

        public void UpdateUserProfileSettings(string userName, Func<UserProfile, UserProfile> modifySettingsFunc)
        {
            string name;
            lock (_lock)
            {
                var entry = GetContainerEntry(userName);
                name = entry.Key;
                var copy = (UserProfileDataContainer)entry.Value.Clone();
                entry.Value.UserProfile = modifySettingsFunc(copy.UserProfile);
            }
            Raise(UserProfileChanged, new UserProfileChangedEventArgs(name, UserProfileChangeType.Updated));
        }

        public void UpdateUserProfileClientInteractionSettings(string userName, string clientName,
            Func<InteractionSettings, InteractionSettings> modifySettingsFunc)
        {
            string name;
            bool isCurrent;
            lock (_lock)
            {
                var entry = GetContainerEntry(userName);
                name = entry.Key;
                var current = new ManagedUserProfile(name, entry.Value).GetClientInteractionSettings(clientName);
                entry.Value.ClientInteractionSettings[clientName] = modifySettingsFunc(current);
                isCurrent = IsSameName(name, _data.CurrentUserProfileName);
            }
            if (isCurrent)
                Raise(ClientInteractionSettingsChanged, new ClientInteractionSettingsChangedEventArgs(name, clientName));
        }

        public void UpdateUserProfileClientPropertyStore(string userName, string clientName,
            Func<ClientPropertyCollection, ClientPropertyCollection> modifyPropertiesFunc)
        {
            string name;
            bool isCurrent;
            lock (_lock)
            {
                var entry = GetContainerEntry(userName);
                name = entry.Key;
                var current = new ManagedUserProfile(name, entry.Value).GetClientPropertyStore(clientName);
                entry.Value.ClientProperties[clientName] = modifyPropertiesFunc(current);
                isCurrent = IsSameName(name, _data.CurrentUserProfileName);
            }
            if (isCurrent)
                Raise(ClientPropertyStoreChanged, new ClientPropertyStoreChangedEventArgs(name, clientName));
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

        private KeyValuePair<string, UserProfileDataContainer> GetContainerEntry(string userProfileName)
        {
            if (userProfileName != null)
            {
                foreach (var pair in _data.UserProfiles)
                {
                    if (IsSameName(pair.Key, userProfileName))
                        return pair;
                }
            }
            throw new ArgumentException(string.Format("There is no user profile named '{0}'.", userProfileName), "userProfileName");
        }

        private static bool IsSameName(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
                handler(this, args);
        }

        /// <summary>
        /// One user profile as handed out by the manager: a copy of its settings at the time.
        /// </summary>
        private sealed class ManagedUserProfile : IManageUserProfile
        {
            private readonly UserProfileDataContainer _container;

            public ManagedUserProfile(string name, UserProfileDataContainer container)
            {
                Name = name;
                _container = container;
            }

            public string Name { get; private set; }

            public UserProfile GetSettings()
            {
                return ((UserProfileDataContainer)_container.Clone()).UserProfile;
            }

            public InteractionSettings GetClientInteractionSettings(string clientName)
            {
                InteractionSettings settings;
                return _container.ClientInteractionSettings.TryGetValue(clientName, out settings) && settings != null
                    ? settings.Clone()
                    : new InteractionSettings();
            }

            public ClientPropertyCollection GetClientPropertyStore(string clientName)
            {
                ClientPropertyCollection properties;
                if (!_container.ClientProperties.TryGetValue(clientName, out properties) || properties == null)
                    return new ClientPropertyCollection();

                var copy = new ClientPropertyCollection();
                foreach (var pair in properties)
                    copy.Add(pair.Key, pair.Value);
                return copy;
            }
        }
    }
}
