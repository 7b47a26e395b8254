/*
 * Code-behind that only loads this settings view's XAML layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace Tobii.GazeSelection.Taskbar.Views
{
    public partial class TasksSelectionSettingsView : UserControl
    {
        public TasksSelectionSettingsView()
        {
            InitializeComponent();
        }
    }
}
