/*
 * A notice window whose OK button closes it and, when the view model's DoNotShowAgain is set,
 * first adds its quench key to the persisted QuenchedMessageTypes collection, which
 * MainWindow.IsQuenched checks before showing it again.
 */
using System.Windows;
using Tobii.QuavaRia.EyeControlOptions.PresentationLogic;
using Tobii.QuavaRia.EyeControlOptions.Properties;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation
{
    public partial class EyetrackerFirmwareUpgradeAvailable : Window
    {
        readonly string _quenchKey;

        public EyetrackerFirmwareUpgradeAvailable(string quenchKey)
        {
            _quenchKey = quenchKey;
            InitializeComponent();
        }

        void OkButtonOnClick(object sender, RoutedEventArgs e)
        {
            // The cast requires DataContext to be set to an EyetrackerFirmwareAvailableViewModel
            // before OK is clicked.
            var viewModel = (EyetrackerFirmwareAvailableViewModel) DataContext;
            if (viewModel.DoNotShowAgain)
            {
                var settings = Settings.Default;

                // The collection is created on first use because the stored setting can be null.
                if (settings.QuenchedMessageTypes == null)
                    settings.QuenchedMessageTypes = new System.Collections.Specialized.StringCollection();

                // The Contains check keeps the key from being stored twice.
                if (!settings.QuenchedMessageTypes.Contains(_quenchKey))
                    settings.QuenchedMessageTypes.Add(_quenchKey);

                settings.Save();
            }
            Close();
        }
    }
}
