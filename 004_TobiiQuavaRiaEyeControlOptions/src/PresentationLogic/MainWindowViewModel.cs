/*
 * Acts as the options window's root view model: it exposes application and user profile
 * collections through WPF collection views and builds a fixed list of header panels, each with a
 * child view model. Moving the current item in either view applies every child view model before
 * the move and reloads them after it. Apply pushes child changes, persists both collections and
 * switches the server's current user. Revert discards child edits. Server events from Settings are
 * marshalled onto the dispatcher thread and reload the affected profile or client. Subscriptions
 * to those events are dropped while this object persists its own changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Tobii.QuavaRia.Client;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Platform;
using Tobii.QuavaRia.EyeControlOptions.Presentation;
using Tobii.QuavaRia.EyeControlOptions.Presentation.Panels;
using Tobii.QuavaRia.EyeControlOptions.Utilities;
using ZalreRia.SharedComponents.Localization;

using System.Collections.ObjectModel;

namespace Tobii.QuavaRia.EyeControlOptions.PresentationLogic
{
    /// <summary>
    /// Owns its collections, view sources and server subscriptions until Dispose; public members
    /// that act on state call CheckDisposed first.
    /// </summary>
    public class MainWindowViewModel : IDisposable, INotifyPropertyChanged
    {
        private readonly ApplicationCollection _applications;
        private readonly ProfileCollection     _userProfiles;
        private readonly LocalizedResourceManager _resourceManager;

        /// <summary>
        /// The view sources supply the current-item tracking behind CurrentApplication and
        /// CurrentUserProfile, and their Dispatcher decides whether server callbacks must be
        /// re-posted.
        /// </summary>
        private readonly CollectionViewSource _applicationsViewSource = new CollectionViewSource();
        private readonly CollectionViewSource _userProfilesViewSource = new CollectionViewSource();
        /// <summary>
        /// Panels are added once in the constructor. Their view models are loaded, applied and
        /// reverted as a group, and several may share one view model.
        /// </summary>
        private readonly List<HeaderPanel>    _childPanels            = new List<HeaderPanel>();

        private readonly CalibSettingsViewModel     _calibSettingsViewModel;
        private readonly InformationViewModel       _informationViewModel;

        /// <summary>
        /// Cached result of UpdateHasSettingsChanged, kept so PropertyChanged fires only when the
        /// combined flag flips.
        /// </summary>
        private bool _hasSettingsChanged;

        private bool _disposed;

        public MainWindowViewModel(LocalizedResourceManager resourceManager, IErrorReportingService errorReportingService)
        {
            if(resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if(errorReportingService == null)
            {
                throw new ArgumentNullException(@"errorReportingService");
            }

            _resourceManager = resourceManager;

            HasConnectionToServer = true;

            // Set up all applications
            _applications = new ApplicationCollection(Settings.AllClients, Settings.AllUsers);

            _applicationsViewSource.Source = _applications;
            // The handlers are attached before MoveCurrentToFirst, so selecting the first
            // application runs them. At that moment _childPanels is still empty, so
            // ApplyViewModels and LoadViewModels find nothing to do.
            _applicationsViewSource.View.CurrentChanging += OnApplicationViewCurrentChanging;
            _applicationsViewSource.View.CurrentChanged += OnApplicationViewCurrentChanged;
            _applicationsViewSource.View.MoveCurrentToFirst();

            _resourceManager.CultureChanged += OnCultureChanged;

            // Setup user profiles controls
            HookProfileEvents();
            HookClientEvents();

            _userProfiles = new ProfileCollection(Settings.AllUsers);
            _userProfiles.RefreshCollection();

            _userProfilesViewSource.Source = _userProfiles;
            _userProfilesViewSource.View.CurrentChanging += OnUserProfileViewCurrentChanging;
            _userProfilesViewSource.View.CurrentChanged += OnUserProfileViewCurrentChanged;
            // Sorting by Name affects only the view's order, not the underlying ProfileCollection.
            _userProfilesViewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            // Moving the current item raises CurrentChanged, which sets HasUnappliedChanges from
            // whether this profile differs from the server's current user.
            CurrentUserProfile = UserProfileCollection.GetUserProfile(Settings.CurrentUser.Name);

            // Setup header panels
            var platformInfo = new PlatformInfo(errorReportingService);

            var interactionViewModel = new InteractionViewModel(this);
            _calibSettingsViewModel = new CalibSettingsViewModel(this, platformInfo);
            var windowsControlViewModel = new WindowsControlViewModel(this);
            var userProfilesViewModel = new UserProfilesViewModel(this);
            var systemSettingsViewModel = new SystemSettingsViewModel(this);
            _informationViewModel = new InformationViewModel(platformInfo);
            var helpUsImproveViewModel = new HelpUsImproveViewModel(_resourceManager);

            // Only the CalibrationPanel goes into _childPanels; the nested settings panel is
            // reached through it and uses the same view model.
            _childPanels.Add(new CalibrationPanel(_calibSettingsViewModel, new CalibrationSettingsPanel(_calibSettingsViewModel)));
            _childPanels.Add(new InteractionPanel(interactionViewModel));
            _childPanels.Add(new UserProfilesPanel(userProfilesViewModel, errorReportingService));
            _childPanels.Add(new WindowsControlPanel(windowsControlViewModel));
            _childPanels.Add(new SystemSettingsPanel(systemSettingsViewModel));
            _childPanels.Add(new InformationPanel(_informationViewModel));
            _childPanels.Add(new HelpUsImprovePanel(helpUsImproveViewModel));

            // Load data into all the view models.
            LoadViewModels(true);
        }

        /// <summary>
        /// Runs its teardown at most once, and only on the disposing path. It removes every event
        /// subscription made in the constructor and disposes the application collection and the
        /// calibration view model. No other child view model is disposed here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                _disposed = true;

                _resourceManager.CultureChanged -= OnCultureChanged;
                UnhookProfileEvents();
                UnhookClientEvents();

                _applicationsViewSource.View.CurrentChanging -= OnApplicationViewCurrentChanging;
                _applicationsViewSource.View.CurrentChanged -= OnApplicationViewCurrentChanged;
                _userProfilesViewSource.View.CurrentChanging -= OnUserProfileViewCurrentChanging;
                _userProfilesViewSource.View.CurrentChanged -= OnUserProfileViewCurrentChanged;

                _applications.Dispose();
                _calibSettingsViewModel.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared, so this only stops finalization that a derived type might
            // add.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                if (_isConnected != value)
                {
                    _isConnected = value;
                    OnPropertyChanged("IsConnected");
                }
            }
        }

        /// <summary>
        /// Unlike IsConnected, raises PropertyChanged on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool HasConnectionToServer
        {
            get { return _hasConnectionToServer; }
            set
            {
                _hasConnectionToServer = value;
                OnPropertyChanged(@"HasConnectionToServer");
            }
        }

        public bool HasSettingsChanged
        {
            get { return _hasSettingsChanged; }
            private set
            {
                if(value != _hasSettingsChanged)
                {
                    _hasSettingsChanged = value;
                    OnPropertyChanged(@"HasSettingsChanged");
                }
            }
        }

        /// <summary>
        /// Its notification is raised together with CurrentApplication's in
        /// OnApplicationViewCurrentChanged, because it has no backing field to trigger one.
        /// </summary>
        public bool HasCurrentApplication
        {
            get { return CurrentApplication != null; }
        }

        #region Applications Variables

        public ICollectionView ApplicationsView
        {
            get { return _applicationsViewSource.View; }
        }

        public ApplicationViewModel CurrentApplication
        {
            // CurrentItem is null when the view has no current position, for example on an empty
            // collection, so callers get null rather than an exception.
            get { return (ApplicationViewModel) ApplicationsView.CurrentItem; }
            set { ApplicationsView.MoveCurrentTo(value); }
        }

        public ApplicationCollection ApplicationCollection
        {
            get { return _applications; }
        }
        #endregion

        #region Users & Profiles Variables
        public ProfileCollection UserProfileCollection
        {
            get { return _userProfiles; }
        }

        public ICollectionView UserProfilesView
        {
            get { return _userProfilesViewSource.View; }
        }

        /// <summary>
        /// Setting an item the view does not contain leaves no current item. Handlers that read
        /// CurrentUserProfile.Name would then fail.
        /// </summary>
        public ProfileViewModel CurrentUserProfile
        {
            get { return (ProfileViewModel)UserProfilesView.CurrentItem; }
            set { UserProfilesView.MoveCurrentTo(value); }
        }
        #endregion

        /// <summary>
        /// Returns a read-only wrapper, so callers cannot add or remove panels. The list itself is
        /// not copied.
        /// </summary>
        public ReadOnlyCollection<HeaderPanel> ChildPanels
        {
            get { return _childPanels.AsReadOnly(); }
        }

        public CalibSettingsViewModel CalibSettingsViewModel
        {
            get{ return _calibSettingsViewModel;}
        }

        public bool IsEyeTrackerFirmwareUpgradeAvailable
        {
            get { return _informationViewModel.IsEyeTrackerFirmwareUpgradeAvailable; }
        }

        /// <summary>
        /// Set when the selected profile differs from the server's active user, and cleared only by
        /// a successful Apply. It is one input to HasSettingsChanged.
        /// </summary>
        private bool HasUnappliedChanges { get; set; }

        public Version GetNewEyeTrackerFirmwareVersion()
        {
            return _informationViewModel.GetNewEyeTrackerFirmwareVersion();
        }

        public string EyeTrackerSerialNumber
        {
            get { return _informationViewModel.EyeTrackerSerialNumber; }
        }

        /// <summary>
        /// Applies the view model changes.
        /// </summary>
        public void Apply()
        {
            // The order matters: children must apply before the collections persist, or their
            // edits would be missing from what is saved.
            CheckDisposed();

            try
            {
                // Make sure that all child panels have applied their settings before we persist the changes.
                ApplyViewModels();

                // Unhooking first keeps the change events raised by this object's own persistence
                // from reloading the collections and view models mid-apply.
                UnhookProfileEvents();
                UnhookClientEvents();

                ApplicationCollection.PersistChanges();
                UserProfileCollection.PersistChanges();

                // Make sure that the current user is the one showing in the user profiles view.
                // (Persist the changes to the current user, in case nothing was changed on the active user)
                HookClientEvents();
                HookProfileEvents();

                // Always switches the server to the profile shown in the view. An unchanged
                // selection is still re-applied this way.
                Settings.CurrentUser.SwitchTo(CurrentUserProfile.Name);

                HasUnappliedChanges = false;
            }
            catch (QuavaRiaException)
            {
                // Unhook and re-hook in turn so that, wherever the exception happened, each
                // handler ends up subscribed exactly once. HasUnappliedChanges is left as it was,
                // so the window still reports pending changes.
                UnhookProfileEvents();
                UnhookClientEvents();
                HookClientEvents();
                HookProfileEvents();
            }

            // Runs after both success and failure, so HasSettingsChanged reflects whatever
            // actually got persisted.
            UpdateHasSettingsChanged();
        }

        /// <summary>
        /// Reverts the view models into the last applied data.
        /// </summary>
        public void Revert()
        {
            CheckDisposed();

            // Distinct means a view model shared by several panels is reverted only once. Null
            // view models, such as those of panels without settings, are skipped.
            _childPanels.Select(panel => panel.ViewModel)
                        .Distinct()
                        .ForEach(model =>
                                 {
                                     if(model != null)
                                     {
                                         model.Revert();
                                     }
                                 });

            // Revert touches only the child view models. Unpersisted collection changes and a
            // pending profile switch can keep HasSettingsChanged true.
            UpdateHasSettingsChanged();
        }

        /// <summary>
        /// Loads all child panels view models.
        /// </summary>
        /// <param name="hookPropertyChanged">If true, hook the current property changed event.</param>
        private void LoadViewModels(bool hookPropertyChanged)
        {
            CheckDisposed();

            // Load reads data for the current application and profile selection, which is why the
            // view-change handlers call this after the current item moves.
            _childPanels.Select(panel => panel.ViewModel)
                        .Distinct()
                        .ForEach(model =>
                                 {
                                     if(model != null)
                                     {
                                         model.Load();
                                         if(hookPropertyChanged)
                                         {
                                             model.PropertyChanged += OnChildViewModelPropertyChanged;
                                         }
                                     }
                                 });
        }

        /// <summary>
        /// Applies all child panels' view models.
        /// </summary>
        private void ApplyViewModels()
        {
            CheckDisposed();

            // Reads through the ChildPanels wrapper rather than the list. The effect is the same,
            // since both see the same panels.
            ChildPanels.Select(panel => panel.ViewModel)
                       .Distinct()
                       .ForEach(model =>
                                {
                                    if(model != null)
                                    {
                                        model.Apply();
                                    }
                                });
        }

        /// <summary>
        /// Updates the HasSettingsChanged property.
        /// </summary>
        private void UpdateHasSettingsChanged()
        {
            // Combines four sources. For example, picking a different profile with no other edits
            // sets only HasUnappliedChanges, and HasSettingsChanged still becomes true.
            bool hasUnappliedChanges = ChildPanels.Any(panel => panel.ViewModel != null && panel.ViewModel.HasUnappliedChanges);
            HasSettingsChanged = (HasUnappliedChanges || hasUnappliedChanges || ApplicationCollection.HasNonPersistedChanges || UserProfileCollection.HasNonPersistedChanges);
        }

        private void RefreshProfiles()
        {
            // Server events may arrive off the UI thread. The call is re-posted asynchronously to
            // the view source's dispatcher, so it returns before the refresh happens.
            if(!_userProfilesViewSource.Dispatcher.CheckAccess())
            {
                _userProfilesViewSource.Dispatcher.BeginInvoke((Action)RefreshProfiles);
                return;
            }

            UserProfileCollection.RefreshCollection();
        }

        private void RefreshClients()
        {
            if(!_applicationsViewSource.Dispatcher.CheckAccess())
            {
                _applicationsViewSource.Dispatcher.BeginInvoke((Action)RefreshClients);
                return;
            }

            ApplicationCollection.RefreshCollection();
        }

        /// <summary>
        /// Must be balanced with UnhookProfileEvents. Calling it twice without an unhook would
        /// subscribe each handler twice.
        /// </summary>
        private void HookProfileEvents()
        {
            CheckDisposed();

            // Hook the Engine server events in order to act on external changes.
            Settings.CurrentUser.UserProfileSwitched          += OnServerUserProfileSwitched;
            Settings.AllUsers.ProfileAdded                    += OnServerUserProfileAdded;
            Settings.AllUsers.ProfileModified                 += OnServerUserProfileModified;
            Settings.AllUsers.ProfileRemoved                  += OnServerUserProfileRemoved;
            Settings.AllUsers.ClientInteractionSettingsChanged += OnClientInteractionSettingsChanged;
        }

        private void UnhookProfileEvents()
        {
            // Unhook the Engine server events in order to act on external changes.
            Settings.CurrentUser.UserProfileSwitched          -= OnServerUserProfileSwitched;
            Settings.AllUsers.ProfileAdded                    -= OnServerUserProfileAdded;
            Settings.AllUsers.ProfileModified                 -= OnServerUserProfileModified;
            Settings.AllUsers.ProfileRemoved                  -= OnServerUserProfileRemoved;
            Settings.AllUsers.ClientInteractionSettingsChanged -= OnClientInteractionSettingsChanged;
        }

        /// <summary>
        /// Kept separate from profile events, but Apply and Dispose always pair the two.
        /// </summary>
        private void HookClientEvents()
        {
            CheckDisposed();

            // Hook the Engine server events in order to act on external changes.
            Settings.AllClients.ClientSettingsChanged      += OnClientSettingsChanged;
            Settings.AllClients.RegisteredClientsChanged   += OnRegistredClientsChanged;
        }

        private void UnhookClientEvents()
        {
            Settings.AllClients.ClientSettingsChanged      -= OnClientSettingsChanged;
            Settings.AllClients.RegisteredClientsChanged   -= OnRegistredClientsChanged;
        }

        /// <summary>
        /// Dispose sets the flag, so any guarded method called afterwards throws instead of
        /// touching released collections.
        /// </summary>
        private void CheckDisposed()
        {
            if(_disposed)
            {
                throw new ObjectDisposedException("MainWindowViewModel");
            }
        }

        #region View event handlers

        /// <summary>
        /// Fires before the selection moves, so edits made for the old application are pushed into
        /// its data before the panels reload.
        /// </summary>
        private void OnApplicationViewCurrentChanging(object sender, CurrentChangingEventArgs e)
        {
            // Apply the current view model, so we don't lose any changes.
            ApplyViewModels();
        }

        /// <summary>
        /// Reloads without re-subscribing, since the constructor already hooked each child's
        /// PropertyChanged.
        /// </summary>
        private void OnApplicationViewCurrentChanged(object sender, EventArgs e)
        {
            // Load the new view model for the selected application.
            LoadViewModels(false);
            OnPropertyChanged("CurrentApplication");
            OnPropertyChanged("HasCurrentApplication");
        }
        #endregion

        #region User Profile View Event Handlers

        private void OnUserProfileViewCurrentChanged(object sender, EventArgs e)
        {
            // The view can still raise events during teardown, so both profile view handlers
            // ignore events once disposed.
            if(_disposed)
            {
                return;
            }

            // Load the new view model for the selected user profile.
            LoadViewModels(false);
            OnPropertyChanged("CurrentUserProfile");
            // Compares names rather than instances. Selecting the profile that is already active
            // clears the pending flag.
            HasUnappliedChanges = CurrentUserProfile.Name != Settings.CurrentUser.Name;
            UpdateHasSettingsChanged();
        }

        private void OnUserProfileViewCurrentChanging(object sender, CurrentChangingEventArgs e)
        {
            if(_disposed)
            {
                return;
            }

            // Apply the current view model, so we don't lose any changes.
            ApplyViewModels();
        }
        #endregion

        #region Presentation Panels Event Handlers

        /// <summary>
        /// Any property change in a child, not only a settings value, triggers a full recompute of
        /// HasSettingsChanged.
        /// </summary>
        private void OnChildViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateHasSettingsChanged();
        }
        #endregion

        #region Individual Profile Event Handlers

        private void OnServerUserProfileAdded(object sender, UserProfileChangedEventArgs e)
        {
            // Each server handler checks the change type and throws on a mismatch instead of
            // acting on the wrong kind of event.
            if(e.ChangeType != UserProfileChangeType.Added)
            {
                throw new ArgumentException(@"OnServerProfileAdd was given the changetype " + e.ChangeType);
            }

            RefreshProfiles();
        }

        private void OnServerUserProfileRemoved(object sender, UserProfileChangedEventArgs e)
        {
            if(e.ChangeType != UserProfileChangeType.Removed)
            {
                throw new ArgumentException(@"OnServerProfileRemoved was given the changetype " + e.ChangeType);
            }

            // Execute the logic required on the UI thread.
            if(!_userProfilesViewSource.Dispatcher.CheckAccess())
            {
                // Re-posts itself with the same arguments, so the checks above run again on the UI
                // thread before the logic below.
                _userProfilesViewSource.Dispatcher.BeginInvoke((Action<object, UserProfileChangedEventArgs>)OnServerUserProfileRemoved, sender, e);
                return;
            }

            // If the removed user was the current user, switch to default profile
            if(CurrentUserProfile.Name == e.UserProfileName)
            {
                CurrentUserProfile = UserProfileCollection.GetUserProfile(PathsAndConstants.DefaultUserProfileName);
            }

            RefreshProfiles();
        }

        private void OnServerUserProfileModified(object sender, UserProfileChangedEventArgs e)
        {
            if(e.ChangeType != UserProfileChangeType.Modified)
            {
                throw new ArgumentException(@"OnServerProfileModified was given the changetype " + e.ChangeType);
            }

            // Execute the logic required on the UI thread.
            if(!_userProfilesViewSource.Dispatcher.CheckAccess())
            {
                _userProfilesViewSource.Dispatcher.BeginInvoke((Action<object, UserProfileChangedEventArgs>)OnServerUserProfileModified, sender, e);
                return;
            }

            // Reload the modified profile and reload the view models for the currently selected profile.
            UserProfileCollection.ReloadProfile(e.UserProfileName);
            LoadViewModels(false);
        }

        private void OnServerUserProfileSwitched(object sender, UserProfileSwitchedEventArgs e)
        {
            // Execute the logic required on the UI thread.
            if(!_userProfilesViewSource.Dispatcher.CheckAccess())
            {
                _userProfilesViewSource.Dispatcher.BeginInvoke((EventHandler<UserProfileSwitchedEventArgs>)OnServerUserProfileSwitched, sender, e);
                return;
            }

            ProfileViewModel newUser = UserProfileCollection.GetUserProfile(e.CurrentUserProfileName);

            // Acts only when the server's new user differs from the one selected here, so a switch
            // made by Apply itself does nothing.
            if(CurrentUserProfile.Name != newUser.Name)
            {
                // Only the first resource falls back to an empty string. A missing second or third
                // resource reaches MessageBox.Show as null.
                var activeUserHasBeenChangedTo = (string)Application.Current.FindResource("Notification_ActiveUserProfileHasBeenChangedTo") ?? string.Empty;
                var doYouWantToSwitchToView    = (string)Application.Current.FindResource("Notification_DoYouWantToSwitchToViewThisProfile");
                var notificationTitle          = (string)Application.Current.FindResource("Notification_CurrentUserProfileChanged");

                var switchView = true;

                // The question is asked only when a visible MainWindow is neither minimized nor
                // inactive. Otherwise switchView stays true and the view follows the server
                // without asking.
                var mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault(x =>x.IsVisible);
                if (mainWindow != null && mainWindow.WindowState != WindowState.Minimized && mainWindow.IsActive)
                {
                    // The format string produces the filled-in change message, a blank line, then
                    // the question. For example, "Now {0}." with profile Guest gives "Now Guest.",
                    // an empty line, then the question text.
                    switchView = MessageBox.Show(mainWindow,
                                                 string.Format("{0}{1}{1}{2}",
                                                               string.Format(activeUserHasBeenChangedTo, newUser.Name),
                                                               Environment.NewLine,
                                                               doYouWantToSwitchToView),
                                                 notificationTitle,
                                                 MessageBoxButton.YesNo,
                                                 MessageBoxImage.Asterisk) == MessageBoxResult.Yes;
                }

                if (switchView)
                {
                    CurrentUserProfile = newUser;
                }
            }
        }
        #endregion

        #region Individual Client Event Handlers

        private void OnClientInteractionSettingsChanged(object sender, ClientInteractionSettingsChangedEventArgs e)
        {
            // Execute the logic required on the UI thread.
            if(!_applicationsViewSource.Dispatcher.CheckAccess())
            {
                _applicationsViewSource.Dispatcher.BeginInvoke((Action<object, ClientInteractionSettingsChangedEventArgs>)OnClientInteractionSettingsChanged, sender, e);
                return;
            }
            // Reloads only the one client's settings for the named user rather than refreshing the
            // whole collection.
            ApplicationCollection.ReloadClientForUser(e.UserProfileName, e.ClientName);
            LoadViewModels(false);
        }

        /// <summary>
        /// Both client events trigger a full refresh of the application collection on the UI
        /// thread.
        /// </summary>
        private void OnRegistredClientsChanged(object sender, EventArgs e)
        {
            RefreshClients();
        }

        private void OnClientSettingsChanged(object sender, EventArgs e)
        {
            RefreshClients();
        }
        
        #endregion

        private void OnCultureChanged(object sender, CultureChangedEventArgs e)
        {
            // Culture changes are passed to panels directly, without reloading their view models.
            foreach (HeaderPanel panel in _childPanels)
            {
                panel.OnCurrentCultureChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a subscriber removed on another thread between the
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Forwards subscriptions straight to the information view model, so subscribers receive
        /// that object's events directly, and this class never raises the event itself.
        /// </summary>
        public event EventHandler FirmwareUpgradeAvailableChanged
        {
            add { _informationViewModel.FirmwareUpgradeAvailableChanged += value; }
            remove{ _informationViewModel.FirmwareUpgradeAvailableChanged -= value; }
        }

        #region misc variables
        private bool _isConnected;
        private bool _hasConnectionToServer;

        #endregion
    }
}
