/*
 * Code-behind for the user profiles panel, which creates and deletes profiles through
 * Settings.AllUsers. The create and delete handlers first validate their input and return early
 * with an error box when a check fails. They then call AddProfile or RemoveProfile and report the
 * outcome in a message box. A QuavaRiaException from either call is shown to the user and logged
 * through the injected error reporting service. All user-visible text comes from string resources
 * looked up by key. A shared selection handler keeps both combo boxes from being left with nothing
 * selected.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Tobii.QuavaRia.Client;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.EyeControlOptions.PresentationLogic;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Panels
{
    /// <summary>
    ///   Interaction logic for UserProfilePanel.xaml
    /// </summary>
    public partial class UserProfilesPanel
    {
        /// <summary>
        /// Used only to log the QuavaRiaException details when adding or removing a profile fails.
        /// </summary>
        private readonly IErrorReportingService _errorReportingService;

        public UserProfilesPanel(UserProfilesViewModel viewModel, IErrorReportingService errorReportingService) : base(viewModel)
		{
			InitializeComponent ();
            _errorReportingService = errorReportingService;
        }

        /// <summary>
        /// Both combo boxes start on their first item, so the create and delete actions have a
        /// selection before the user picks one.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            toDeleteComboBox.SelectedIndex = 0;
            basedOnComboBox.SelectedIndex = 0;
 	        base.OnInitialized(e);
        }

        public override string Title
        {
            get { return (String)FindResource("OptionsPanel_UserProfileTitle"); }
        }

        public override string Info
        {
            get { return (String) FindResource("OptionsPanel_UserProfileInfo"); }
        }

        public override System.Windows.Media.Imaging.BitmapImage Image
        {
            get { return (System.Windows.Media.Imaging.BitmapImage) FindResource("UserProfilesImage");}
        }

        private void OnCreateButtonClick(object sender, RoutedEventArgs e)
        {
            // Verify name for new user is non-empty
            if (nameTextBox.Text.Trim().Length == 0)
            {
                String notificationText = (String)FindResource("Notification_UserProfileNameMustBeSpecified");
                String informationHeader = (String)FindResource("Common_Error");
                MessageBox.Show(notificationText, informationHeader, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The name is trimmed here and in the check above, so "  Bob  " is stored as "Bob" and
            // a name made only of whitespace is rejected.
            String newProfileName = nameTextBox.Text.Trim();
            // The based-on combo box's Text, not its SelectedItem, is passed to AddProfile as the
            // profile to copy from.
            String userProfileToCopyFrom = basedOnComboBox.Text;

            // verify user profile with same name doesn't exist
            if (Settings.AllUsers.RegisteredProfiles.Any(name => name.Equals(newProfileName, StringComparison.InvariantCultureIgnoreCase)))
            {
                // The duplicate test ignores case, so "alice" is refused when "Alice" is already
                // registered.
                string notificationText = (string)FindResource("Notification_UserProfileWithSameNameAlreadyExists");
                string informationHeader = (String)FindResource("Common_Error");
                MessageBox.Show(notificationText, informationHeader, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // create a new user profile
            try
            {
                // Only a QuavaRiaException is caught here; any other exception leaves the handler
                // unhandled.
                Settings.AllUsers.AddProfile(newProfileName, userProfileToCopyFrom);
                // Success is reported and the name box is cleared only if AddProfile returned
                // without throwing.
                string notificationText = (string)FindResource("Notifictaion_UserProfileSuccessfullyCreated");
                string informationHeader = (string)FindResource("Common_Success");
                MessageBox.Show(notificationText, informationHeader, MessageBoxButton.OK, MessageBoxImage.Information);
                // clear new user name textbox
                nameTextBox.Text = "";
            }
            catch (QuavaRiaException quavaRiaException)
            {
                string notificationText = (string)FindResource("Notification_FailedToCreateUserProfile");
                string informationHeader = (string)FindResource("Common_Error");
                MessageBox.Show(notificationText, informationHeader, MessageBoxButton.OK, MessageBoxImage.Error);
                // The failure message box appears before the exception is logged, and the text box
                // keeps the name so the user can try again.
                _errorReportingService.LogErrorFormat("Failed to create user profile",quavaRiaException);
            }
        }

        private void OnDeleteButtonClick(object sender, RoutedEventArgs e)
        {
            // SelectedItem is cast to ProfileViewModel, so the items shown in this combo box must
            // be of that type or the cast throws.
            var item = (ProfileViewModel)toDeleteComboBox.SelectedItem;
            // Get the name of the selected item in the comboBox.
            var selectedProfile = item.Profile;
            string profileName = item.Name;

            // prevent deletion of active users
            if (profileName.Equals(Settings.CurrentUser.Name))
            {
                // string.Equals is ordinal and case-sensitive here, unlike the create check, so
                // names are compared exactly.
                string notificationText = (string)FindResource("Notification_CanNotDeleteTheActiveProfile");
                string informationHeader = (String)FindResource("Common_Error");
                MessageBox.Show(notificationText, informationHeader, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // prevent deletion of default user
            if (profileName.Equals(PathsAndConstants.DefaultUserProfileName))
            {
                // The default profile name comes from PathsAndConstants and is protected the same
                // way as the active profile.
                string notificationText = (string)FindResource("Notification_CanNotDeleteTheDefaultProfile");
                string informationHeader = (String)FindResource("Common_Error");
                MessageBox.Show(notificationText, informationHeader, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Verify delete
            string text = (string)FindResource("Notification_ConfirmDeleteOfUserProfile");
            string header = (string)FindResource("Common_ConfirmDelete");
            // profileName is inserted into the confirmation text with string.Format. Only a Cancel
            // result stops the deletion; any other result goes ahead.
            if (MessageBox.Show(Window.GetWindow(this), string.Format(text, profileName), header, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) != MessageBoxResult.Cancel)
            {
                // Delete from settings
                try
                {
                    // RemoveProfile is the only guarded call, so the success message below runs
                    // only when it completes.
                    Settings.AllUsers.RemoveProfile(profileName);
                }
                catch (QuavaRiaException quavaRiaException)
                {
                    text = (string)FindResource("Notification_FailedToDeleteUserProfile");
                    header = (string)FindResource("Common_Error");
                    MessageBox.Show(text, header, MessageBoxButton.OK, MessageBoxImage.Error);
                    _errorReportingService.LogErrorFormat("Failed to delete user profile.", quavaRiaException);
                    // Returning here skips the success message after a failed removal.
                    return;
                }

                text = (string)FindResource("Notification_UserProfileDeletedSuccessfully");
                header = (string)FindResource("Common_Success");
                MessageBox.Show(text, header, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// This function handles the selection change event of the comboBoxes in this view.
        /// </summary>
        /// <param name="sender">The sender of this event(in this case this will always be the comboBox)</param>
        /// <param name="e">The arguments of the event</param>
        private void OnComboBoxSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            // Both combo boxes share this handler, so the sender is cast instead of using a named
            // field.
            ComboBox comboBox = (ComboBox)sender;
            // if the selection is set to nothing, set the selection to the first element.
            if (comboBox.SelectedIndex == -1)
            {
                // SelectedIndex becomes -1 when the selection is cleared, for example when the
                // selected profile leaves the bound list. Resetting it to 0 lets the create and
                // delete handlers find a selected item.
                comboBox.SelectedIndex = 0;
            }
        }
    }
}
