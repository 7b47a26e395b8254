/*
 * Supplies the information panel's localized title, info text and image from resources. A click on
 * the upgrade-firmware control opens a modal UpdateETInfo dialog that shares this panel's view
 * model and is centered over the window containing the panel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Tobii.QuavaRia.EyeControlOptions.PresentationLogic;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Panels
{
    /// <summary>
    /// Interaction logic for InformationPanel.xaml
    /// </summary>
    public partial class InformationPanel : HeaderPanel
    {
        private UpdateETInfo _infoDlg;
        public InformationPanel(InformationViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
        }

        public override string Title
        {
            get { return (string)FindResource("OptionsPanel_InformationTitle"); }
        }

        public override string Info
        {
            get { return (string)FindResource("OptionsPanel_InformationInfo"); }
        }

        public override BitmapImage Image
        {
            get { return (BitmapImage)FindResource("SystemInfoImage"); }
        }

        private void OnUpgradeFirmware_Click(object sender, RoutedEventArgs e)
        {
            // A new dialog is built on each click, and ShowDialog blocks until it closes; the
            // field keeps only the most recent instance.
            _infoDlg = new UpdateETInfo();
            _infoDlg.DataContext = ViewModel;
            _infoDlg.Owner = Window.GetWindow(this);
            _infoDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _infoDlg.ShowDialog();
            
        }
    }
}
