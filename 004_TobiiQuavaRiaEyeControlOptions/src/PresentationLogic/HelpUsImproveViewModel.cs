/*
 * Lets the user view and change whether the server gathers statistics, and supplies localized
 * texts and a command that opens a privacy policy page. Load reads the server settings into
 * GatherStatisticsEnabled, Apply writes it back, and a server-settings-changed event also
 * refreshes it. Each of these clears HasUnappliedChanges after the setter has raised it. A culture
 * change re-raises change notifications for the two text properties so that bindings read them
 * again.
 */
namespace Tobii.QuavaRia.EyeControlOptions.PresentationLogic
{
    #region

    using System.Windows;
    using System.Windows.Input;

    using Client;

    using ZalreRia.SharedComponents.Localization;

    using Utilities;

    #endregion

    public class HelpUsImproveViewModel : ViewModelBase
    {
        #region

        private bool _gatherStatisticsEnabled;

        #endregion

        #region

        /// <summary>
        /// Initializes a new instance of the <see cref="HelpUsImproveViewModel"/> class.
        /// </summary>
        public HelpUsImproveViewModel(LocalizedResourceManager localizedResourceManager)
        {
            Client.Settings.ServerSettings.ServerSettingsChanged += ServerSettingsOnServerSettingsChanged;
            // Both text properties are built from application resources on each read, so they must
            // be re-announced when the culture changes.
            localizedResourceManager.CultureChanged += LocalizedResourceManagerOnCultureChanged;
        }

        #endregion

        #region

        public ICommand NavigateToPrivacyPolicyCommand
        {
            get
            {
                // A new command is created on every read of this property; running it passes
                // PrivacyPolicyUrl to Process.Start, which opens it with the system's default
                // handler.
                return new DelegateCommand(() =>
                    {
                        System.Diagnostics.Process.Start(PrivacyPolicyUrl);
                    });
            }
        }

        public string PrivacyPolicyUrl
        {
            get
            {
                return "https://www.eyecontrol.example/group/privacy-policy/";
            }
        }

        /// <summary>
        /// Load and server change events go through this setter too, and clear
        /// HasUnappliedChanges afterwards.
        /// </summary>
        public bool GatherStatisticsEnabled
        {
            set
            {
                // Assigning the current value does nothing, so HasUnappliedChanges and listeners
                // are left untouched.
                if (value != _gatherStatisticsEnabled)
                {
                    _gatherStatisticsEnabled = value;
                    HasUnappliedChanges = true;

                    OnPropertyChanged("GatherStatisticsEnabled");
                }
            }

            get
            {
                return _gatherStatisticsEnabled;
            }
        }

        public string HelpUsImproveCheckBoxText
        {
            get
            {
                var app = Application.Current;
                // The Common_EyeControl resource fills the {0} placeholder; FindResource throws if
                // either key is absent.
                return string.Format(
                    (string)app.FindResource("DataCollection_Description"),
                    app.FindResource("Common_EyeControl"));
            }
        }

        public string HelpUsImproveDescription
        {
            get
            {
                var app = Application.Current;

                // Format arguments {0} and {1} are the product-name resource and the fixed string.
                return string.Format(
                    (string)app.FindResource("DataCollection_DescriptionLong"),
                    app.FindResource("Common_EyeControl"),
                    "Tobii Peltemex");
            }
        }

        #endregion

        #region

        /// <summary>
        /// Set by the setter above and reset by Apply, Load and server settings changes.
        /// </summary>
        public override bool HasUnappliedChanges
        {
            get; protected set;
        }

        #endregion

        #region

        public override void Load()
        {
            var serverSettings = Client.Settings.ServerSettings.GetServerSettings();
            GatherStatisticsEnabled = serverSettings.GatherStatisticsEnabled;
            // The setter raises the flag whenever the loaded value differs from the current one,
            // so it is cleared to treat the loaded value as the baseline.
            HasUnappliedChanges = false;
        }

        public override void Apply()
        {
            // The full settings object is fetched first so that only the statistics flag changes
            // and every other field is written back as read.
            var serverSettings = Client.Settings.ServerSettings.GetServerSettings();
            serverSettings.GatherStatisticsEnabled = GatherStatisticsEnabled;

            Client.Settings.ServerSettings.UpdateServerSettings(serverSettings);

            HasUnappliedChanges = false;
        }

        public override void Revert()
        {
            // Do nothing at the moment. How would we know the original setting without keeping it?
        }

        #endregion
 
        private void ServerSettingsOnServerSettingsChanged(object sender, ServerSettingsChangedEventArgs e)
        {
            GatherStatisticsEnabled = e.ServerSettings.GatherStatisticsEnabled;
            // Same reason as in Load: a value pushed by the server is not a user edit.
            HasUnappliedChanges = false;
        }

        void LocalizedResourceManagerOnCultureChanged(object sender, CultureChangedEventArgs cultureChangedEventArgs)
        {
            OnPropertyChanged("HelpUsImproveCheckBoxText");
            OnPropertyChanged("HelpUsImproveDescription");
        }
    }
}
