/*
 * Shows the data-collection settings panel for a HelpUsImproveViewModel and takes its title, info
 * text and image from resources by key.
 */
using System.Windows.Media.Imaging;
using Tobii.QuavaRia.EyeControlOptions.PresentationLogic;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Panels
{
    public partial class HelpUsImprovePanel
    {
        public HelpUsImprovePanel(HelpUsImproveViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }

        public override string Title => (string)FindResource("DataCollection_Title");

        public override string Info => (string)FindResource("DataCollection_HelpUsImprove");

        public override BitmapImage Image => (BitmapImage)FindResource("SystemInfoImage");
    }
}
