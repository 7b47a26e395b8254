/*
 * WPF user control code-behind whose constructor builds the layout declared in its XAML.
 */
using System.Windows.Controls;


namespace Tobii.GazeSelection.Taskbar.Views
{
    public partial class SettingsWindow : UserControl
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }
    }
}
