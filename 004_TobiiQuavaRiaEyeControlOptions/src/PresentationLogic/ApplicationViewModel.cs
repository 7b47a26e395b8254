namespace Tobii.QuavaRia.EyeControlOptions.PresentationLogic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Client;

    /// <summary>
    /// Contains access to settings for a specific interactor
    /// </summary>
    public sealed class ApplicationViewModel
    {
        #region

        private readonly IAllUsersSettings _profilesProvider;
        private readonly string _clientName;
        private readonly Dictionary<string, InteractionSettings> _settings =
            new Dictionary<string, InteractionSettings>();

        /// <summary>
        /// User names with unsaved edits. A name appears at most once, and IsModified is true while
        /// this list is non-empty.
        /// </summary>
        private readonly List<string> _modifiedForUser = new List<string>();

        #endregion

        #region

        /// <summary>
        /// Creates a view model for a specified client
        /// </summary>
        /// <param name="profilesProvider">
        /// a provider of users settings
        /// </param>
        /// <param name="clientName">
        /// the name of the client 
        /// </param>
        public ApplicationViewModel(IAllUsersSettings profilesProvider, string clientName)
        {
            if (profilesProvider == null)
            {
                throw new ArgumentNullException("profilesProvider");
            }

            if (clientName == null)
            {
                throw new ArgumentNullException("clientName");
            }

            _profilesProvider = profilesProvider;
            _clientName = clientName;

            IsModified = false;
        }

        #endregion

        #region

        /// <summary>
        /// Gets the name of the client this ViewModel represents
        /// </summary>
        public string Name
        {
            get
            {
                return _clientName;
            }
        }

        #endregion

        #region

        /// <summary>
        /// Gets a value indicating whether the client has any properties with unsaved changes
        /// </summary>
        public bool IsModified { get; private set; }

        #endregion

        #region

        /// <summary>
        /// Gets settings for a specified user
        /// </summary>
        /// <param name="userName">name of the user to get settings for</param>
        /// <returns>a set if settings matching the user</returns>
        public InteractionSettings GetSettingsForUser(string userName)
        {
            // Settings are fetched from the provider only on first access for each user and then
            // cached, so later edits to the returned object are kept until a reload.
            if (!_settings.ContainsKey(userName))
            {
                // The server result is applied over default InteractionSettings, so values the
                // server leaves out keep their defaults.
                _settings.Add(userName, GetSettingsForUserFromServer(userName));
            }

            return _settings[userName];
        }

        /// <summary>
        /// Reloads settings for a specified user from the server
        /// </summary>
        /// <param name="userName">name of the user to handle</param>
        public void ReloadSettingsForUser(string userName)
        {
            // Replaces the cached object, so references handed out earlier by GetSettingsForUser
            // no longer reach the cache.
            var newValues = GetSettingsForUserFromServer(userName);

            // Update backing field if existing
            if (_settings.ContainsKey(userName))
            {
                _settings[userName] = newValues;
            }
            else
            {
                _settings.Add(userName, newValues);
            }

            // Clear user from modified
            if (_modifiedForUser.Contains(userName))
            {
                // Drops that user's pending edits; other users' changes stay pending.
                _modifiedForUser.Remove(userName);

                if (_modifiedForUser.Count == 0)
                {
                    IsModified = false;
                }
            }
        }

        /// <summary>
        /// Persists any changes made to the items in the collection
        /// </summary>
        public void PersistChanges()
        {
            if (IsModified)
            {
                // Only users marked dirty are written; a user without cached settings is skipped
                // and still cleared below.
                foreach (var userName in _modifiedForUser)
                {
                    if (_settings.ContainsKey(userName))
                    {
                        _profilesProvider.UpdateClientInteractionSettings(userName, Name, _settings[userName]);
                    }
                }

                // Everything is cleared after the loop; if an update throws, the list and flag
                // stay as they were.
                _modifiedForUser.Clear();
                IsModified = false;
            }
        }

        #endregion

        #region

        /// <summary>
        /// Marks all properties for the specified user as dirty
        /// </summary>
        /// <param name="userName">
        /// the name of the user to mark as dirty
        /// </param>
        public void MarkSettingsDirtyForUser(string userName)
        {
            if (!_settings.ContainsKey(userName))
            {
                // Settings must be loaded through GetSettingsForUser first, so there is an object
                // to save later.
                throw new InvalidOperationException("Can't mark settings as dirty for user without settings.");
            }

            if (!_modifiedForUser.Contains(userName))
            {
                _modifiedForUser.Add(userName);
            }

            IsModified = true;
        }

        private InteractionSettings GetSettingsForUserFromServer(string userName)
        {
            var newValues = new InteractionSettings();
            newValues.OverrideBy(_profilesProvider.GetClientInteractionSettings(userName, Name));
            return newValues;
        }

        #endregion
    }
}
