namespace Tobii.QuavaRia.EyeControlOptions.PresentationLogic
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Client;

    /// <summary>
    /// Contains a collection of Eye Tracking Applications.
    /// </summary>
    public sealed class ApplicationCollection : ObservableCollection<ApplicationViewModel>, IDisposable
    {
        private readonly IAllClientsSettings _clientSettings;
        private readonly IAllUsersSettings _userProfilesProvider;

        /// <summary>
        /// Creates a new Collection of Applications, using the provided client settings and user profiles
        /// to enable management of applications. 
        /// </summary>
        /// <param name="clientSettings">
        /// A connection to the lsit of known client applications in the system.
        /// </param>
        /// <param name="userProfilesProvider">
        /// A connection to the list of eye tracking users (profiles) in the system.
        /// </param>
        public ApplicationCollection(IAllClientsSettings clientSettings, IAllUsersSettings userProfilesProvider)
        {
            if (clientSettings == null)
            {
                throw new ArgumentNullException("clientSettings");
            }

            if (userProfilesProvider == null)
            {
                throw new ArgumentNullException("userProfilesProvider");
            }

            _clientSettings = clientSettings;
            _userProfilesProvider = userProfilesProvider;

            // The collection is filled once during construction, so a new instance already lists
            // the current visible clients.
            RefreshCollection();
        }

        #region

        /// <summary>
        /// Gets a value indicating whether there's any unsaved changes
        /// </summary>
        public bool HasNonPersistedChanges
        {
            get
            {
                // True as soon as a single application has unsaved changes; an empty collection
                // reports false.
                return this.Any(app => app.IsModified);
            }
        }

        #endregion

        #region

        /// <summary>
        /// Persists all modified values immediately
        /// </summary>
        public void PersistChanges()
        {
            foreach (var app in this)
            {
                app.PersistChanges();
            }
        }

        /// <summary>
        /// Reloads the client settings for a specified user
        /// </summary>
        /// <param name="userProfileName">
        /// the user profile name
        /// </param>
        /// <param name="clientName">
        /// the client name
        /// </param>
        public void ReloadClientForUser(string userProfileName, string clientName)
        {
            // An unknown client name is ignored without an error. Names are compared
            // case-sensitively.
            if (this.Any(app => app.Name == clientName))
            {
                this.First(app => app.Name == clientName).ReloadSettingsForUser(userProfileName);
            }
        }

        /// <summary>
        /// Reloads the Client Collection from the server, deleting any
        /// non-persisted changes that might exist.
        /// </summary>
        public void RefreshCollection()
        {
            // Read once and reused for both the add and remove passes, so both work from the same
            // snapshot.
            var clients = _clientSettings.PubliclyVisibleClients;

            // Add new
            foreach (var client in clients)
            {
                // Copied into a local so the lambda captures this iteration's value.
                var clientName = client;
                if (!this.Any(app => app.Name == clientName))
                {
                    // Existing view models are kept, so their cached and unsaved settings survive
                    // a refresh; only new clients get fresh instances.
                    Add(new ApplicationViewModel(_userProfilesProvider, clientName));
                }
            }

            // Remove old
            var toRemove = new List<ApplicationViewModel>();
            // Removals are gathered first because removing from the collection while enumerating
            // it would throw.
            foreach (var application in this)
            {
                var appName = application.Name;
                // Each application is checked against the whole client list, so a refresh costs
                // clients times applications comparisons.
                if (!clients.Any(client => client == appName))
                {
                    toRemove.Add(application);
                }
            }

            foreach (var application in toRemove)
            {
                Remove(application);
            }
        }

        private void Dispose(bool disposing)
        {
            // Clearing raises a collection reset, so bound lists empty as well.
            if (disposing)
            {
                // Clear collection
                Clear();
            }
        }

        #endregion

        #region

        /// <summary>
        /// Disposes all resources in use.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
