using System.Windows;
using Tobii.QuavaRia.EyeControlOptions.PresentationLogic;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Panels
{
    /// <summary>
    /// The calibration options, slid over the calibration page by its view model's
    /// ShowSettingsSlidePanel command.
    /// </summary>
    public partial class CalibrationSettingsPanel
    {
        public CalibrationSettingsPanel(CalibSettingsViewModel viewModel)
        {
            DataContext = viewModel;
            viewModel.CalibrationSettingsPanel = this;
            InitializeComponent();
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
