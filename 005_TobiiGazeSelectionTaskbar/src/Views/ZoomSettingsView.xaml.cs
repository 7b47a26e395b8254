/*
 * Code-behind for the zoom settings window; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Tobii.GazeSelection.Taskbar.Views
{
    public partial class ZoomSettingsWindow
    {
        public ZoomSettingsWindow()
        {
            InitializeComponent();
        }
    }
}
