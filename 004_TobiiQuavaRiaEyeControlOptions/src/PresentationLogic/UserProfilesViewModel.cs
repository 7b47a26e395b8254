/*
 * Exposes the main window's user profiles sorted for deletion, leaving out the default profile,
 * and reports whether any remain.
 */
using System.ComponentModel;
using System.Windows.Data;
using Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.EyeControlOptions.PresentationLogic
{
    public class UserProfilesViewModel : ViewModelBase
    {
        public MainWindowViewModel MainViewModel { get; private set; }

        // Contains all userprofile except the default one
        public ICollectionView DeletableUserProfiles
        {
            get
            {
                return _deletableProfilesViewSource.View;
            }
        }

        public bool HasDeletableUserProfiles
        {
            get
            {
                return !DeletableUserProfiles.IsEmpty;
            }
        }

        public UserProfilesViewModel(MainWindowViewModel mainViewModel)
        {
            MainViewModel = mainViewModel;
            // The view sorts by Name in ascending order and hides the profile whose Name equals
            // the default name. Because the source collection is observable, the view follows adds
            // and removes, and each CollectionChanged raises a notification for
            // HasDeletableUserProfiles.
            _deletableProfilesViewSource = new CollectionViewSource {Source = MainViewModel.UserProfileCollection};
            _deletableProfilesViewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            _deletableProfilesViewSource.View.Filter = prof => !((ProfileViewModel)prof).Name.Equals(PathsAndConstants.DefaultUserProfileName);

            _deletableProfilesViewSource.View.CollectionChanged += (s, e) => OnPropertyChanged("HasDeletableUserProfiles");
        }

        public override void Load()
        {
        }

        public override void Apply()
        {
        }

        public override void Revert()
        {
        }

        private readonly CollectionViewSource _deletableProfilesViewSource;
    }
}
