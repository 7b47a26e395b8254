/*
 * Icon control that tells the OverlayAreaViewModel in its DataContext when its animation timeline
 * completes.
 */
using System.Windows.Controls;
using Tobii.GazeSelection.Tasks.OverlayTasks.ViewModel;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.Views
{
    public partial class OverlayAreaIcon : UserControl
    {
        public OverlayAreaIcon()
        {
            InitializeComponent();
        }

        private void Timeline_OnCompleted(object sender, System.EventArgs e)
        {
            // A null DataContext or one of any other type is silently ignored.
            var vm = DataContext as OverlayAreaViewModel;
            if (vm != null)
            {
                vm.OnIconAnimationCompleted();
            }
        }
    }
}
