/*
 * Code-behind for the system settings options panel: it hands its view model to the base panel and
 * supplies the title, info text and image by looking up resources by key.
 */
using System;
using Tobii.QuavaRia.EyeControlOptions.PresentationLogic;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Panels
{
    /// <summary>
    ///   Interaction logic for SystemSettingsPanel.xaml
    /// </summary>
    public partial class SystemSettingsPanel
    {
        public SystemSettingsPanel(SystemSettingsViewModel viewModel) : base(viewModel) 
        {
			InitializeComponent();
        }

        public override string Title
        {
            // FindResource searches the element's resource tree and then the application
            // resources, and it throws if the key is not found.
            get { return (String)FindResource("OptionsPanel_SystemSettingsTitle"); }
        }

        public override string Info
        {
            get { return (String)FindResource("OptionsPanel_SystemSettingsInfo"); }
        }

        public override System.Windows.Media.Imaging.BitmapImage Image
        {
            get { return (System.Windows.Media.Imaging.BitmapImage)FindResource("SystemInfoImage"); }
        }
    }
}
