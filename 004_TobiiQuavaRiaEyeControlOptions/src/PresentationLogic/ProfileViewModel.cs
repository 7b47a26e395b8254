/*
 * Keeps an observable list of per-user profile wrappers in step with the profile names an
 * IAllUsersSettings provider reports. Each profile is loaded lazily, and only wrappers flagged as
 * modified are written back. ProfileCollection adds and removes wrappers by name, while
 * ProfileViewModel caches its loaded UserProfile until ReloadProfile drops it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Tobii.QuavaRia.Client;

namespace Tobii.QuavaRia.EyeControlOptions.PresentationLogic
{
    public class ProfileCollection : ObservableCollection<ProfileViewModel>
    {
        public ProfileCollection(IAllUsersSettings profilesProvider)
        {
            if (profilesProvider == null)
            {
                throw new ArgumentNullException("profilesProvider");
            }
            _profilesProvider = profilesProvider;
            RefreshCollection();
        }

        public bool HasNonPersistedChanges
        {
            get
            {
                return this.Any(profile => profile.IsModified);
            }
        }

        public void PersistChanges()
        {
            foreach (var userProfileViewModel in this)
            {
                userProfileViewModel.PersistChanges();
            }
        }

        /// <summary>
        /// Existing wrappers are kept, so unsaved edits survive a refresh; only new names are
        /// added, and wrappers whose name is no longer reported are removed. Names match with
        /// case-sensitive equality. Removals are gathered into a list first, because removing items
        /// while enumerating the collection would throw.
        /// </summary>
        public void RefreshCollection()
        {
            // Add available user profiles to the collection
            foreach (var profile in _profilesProvider.RegisteredProfiles)
            {
                var userProfile = profile;
                if (!this.Any(profileViewModel => profileViewModel.Name == userProfile))
                {
                    Add(new ProfileViewModel(_profilesProvider, userProfile));
                }
            }

            // Remove non-available user profiles from the collection
            var itemsForRemoval = this.Where(profileViewModel => !(_profilesProvider.RegisteredProfiles.Any(profile => profile == profileViewModel.Name))).ToList();
            foreach (var itemForRemoval in itemsForRemoval)
            {
                Remove(itemForRemoval);
            }
        }

        /// <summary>
        /// First throws InvalidOperationException when no wrapper has the name, so ReloadProfile
        /// throws too.
        /// </summary>
        public ProfileViewModel GetUserProfile(string name)
        {
            return this.First(profile => profile.Name == name);
        }

        public void ReloadProfile(string profileName)
        {
            GetUserProfile(profileName).ReloadProfile();
        }

        private readonly IAllUsersSettings _profilesProvider;
    }

    public class ProfileViewModel
    {
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Fetched from the provider on the first read and cached; if the provider returns null,
        /// every read asks again.
        /// </summary>
        public UserProfile Profile
        {
            get
            {
                return _profile ?? (_profile = _profilesProvider.GetProfile(Name));
            }
            set
            {
                _profile = value;
            }
        }


        /// <summary>
        /// Set by other view models after they change Profile; PersistChanges and ReloadProfile
        /// clear it.
        /// </summary>
        public bool IsModified
        {
            get
            {
                return _isModified;
            }
            set
            {
                _isModified = value;
            }
        }


        public ProfileViewModel(IAllUsersSettings profilesProvider, string name)
        {
            if(profilesProvider == null)
            {
                throw new ArgumentNullException("profilesProvider");
            }
            if(String.IsNullOrEmpty(name))
            {
                throw new InvalidOperationException("Name of UserProfile can not be null or empty.");
            }

            _profilesProvider = profilesProvider;
            _name = name;
        }

        /// <summary>
        /// Dropping the cached profile discards in-memory edits; the next read of Profile fetches
        /// the stored one.
        /// </summary>
        public void ReloadProfile()
        {
            Profile = null;
            IsModified = false;
        }

        /// <summary>
        /// Does nothing unless modified, so unchanged profiles cause no writes to the provider.
        /// </summary>
        public void PersistChanges()
        {
            if (IsModified)
            {
                _profilesProvider.UpdateProfile(Name, Profile);
                IsModified = false;
            }
        }

        private readonly IAllUsersSettings _profilesProvider;
        private readonly string _name;
        private UserProfile _profile;
        private bool _isModified;
    }
}
