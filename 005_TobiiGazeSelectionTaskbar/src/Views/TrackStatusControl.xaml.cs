/*
 * Code-behind that only loads the track status control's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Tobii.GazeSelection.Taskbar.Views
{
    public partial class TrackStatusControl : UserControl
    {
        public TrackStatusControl()
        {
            InitializeComponent();
        }
    }
}
