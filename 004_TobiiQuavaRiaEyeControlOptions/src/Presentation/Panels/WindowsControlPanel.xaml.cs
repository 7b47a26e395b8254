/*
 * Code-behind for the Windows control options panel: it passes its view model to the base panel
 * and returns its title, info text and image from resources looked up by key.
 */
using System;
using Tobii.QuavaRia.EyeControlOptions.PresentationLogic;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Panels
{
    /// <summary>
    /// Panel for configuring the Windows control settings.
    /// </summary>
    public partial class WindowsControlPanel
    {
        public WindowsControlPanel(WindowsControlViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }

        public override string Title
        {
            // Each getter casts the resource it finds, so a resource of another type throws
            // InvalidCastException and a missing key makes FindResource throw.
            get { return (String) FindResource("OptionsPanel_WindowsControlTitle"); }
        }

        public override string Info
        {
            get { return (String) FindResource("OptionsPanel_WindowsControlInfo"); }
        }

        public override System.Windows.Media.Imaging.BitmapImage Image
        {
            get { return (System.Windows.Media.Imaging.BitmapImage) FindResource("WindowsControlImage"); }
        }
    }
}
