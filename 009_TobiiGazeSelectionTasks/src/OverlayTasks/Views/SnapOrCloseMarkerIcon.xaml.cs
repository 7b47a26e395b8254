/*
 * Code-behind for a marker icon control; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.Views
{
    /// <summary>
    /// Interaction logic for SnapOrCloseMarkerIcon.xaml
    /// </summary>
    public partial class SnapOrCloseMarkerIcon : UserControl
    {
        public SnapOrCloseMarkerIcon()
        {
            InitializeComponent();
        }
    }
}
