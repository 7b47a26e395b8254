using System.Windows;
using System.Windows.Media.Imaging;
using Tobii.QuavaRia.EyeControlOptions.PresentationLogic;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Panels
{
    /// <summary>
    /// The calibration page: the result plots of both eyes, starting a calibration, the
    /// calibration area and the calibration options slid over the page.
    /// </summary>
    public partial class CalibrationPanel
    {
        public CalibrationPanel(CalibSettingsViewModel viewModel, CalibrationSettingsPanel settingsPanel)
            : base(viewModel)
        {
            InitializeComponent();
            _settingsPanelHost.Content = settingsPanel;
        }

        public override string Title
        {
            get { return (string)FindResource("Calibration_Title"); }
        }

        public override string Info
        {
            get { return (string)FindResource("Calibration_Info"); }
        }

        public override BitmapImage Image
        {
            get { return (BitmapImage)FindResource("CalibrationImage"); }
        }

        private CalibSettingsViewModel CalibViewModel
        {
            get { return (CalibSettingsViewModel)ViewModel; }
        }

        private void OnCalibrateClick(object sender, RoutedEventArgs e)
        {
            CalibViewModel.Calibrate(false);
        }

        /// <summary>
        /// The area window starts on the current area; what it covers when closed with OK becomes
        /// the new area. The area is kept relative to the primary screen (0..1), the window in
        /// screen units.
        /// </summary>
        private void OnCalibrationAreaClick(object sender, RoutedEventArgs e)
        {
            var area = CalibViewModel.CalibArea;
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            var window = new CalibAreaWindow { Owner = Window.GetWindow(this) };
            if (!area.IsEmpty && area.Width > 0 && area.Height > 0)
            {
                window.Left = area.Left * screenWidth;
                window.Top = area.Top * screenHeight;
                window.Width = area.Width * screenWidth;
                window.Height = area.Height * screenHeight;
            }
            if (window.ShowDialog() == true)
            {
                CalibViewModel.CalibArea = new Rect(window.Left / screenWidth, window.Top / screenHeight,
                                                    window.Width / screenWidth, window.Height / screenHeight);
            }
        }
    }
}
