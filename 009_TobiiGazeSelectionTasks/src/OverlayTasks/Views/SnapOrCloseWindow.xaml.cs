/*
 * Code-behind for the snap-or-close window, which loads its XAML content and turns itself into a
 * tool window once it has loaded.
 */
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Views;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.Views
{
    /// <summary>
    /// Interaction logic for SnapOrCloseWindow.xaml
    /// </summary>
    public partial class SnapOrCloseWindow : TopmostBugFixWindow
    {
        public SnapOrCloseWindow()
        {
            InitializeComponent();
            Loaded += (sender, args) => this.SetAsToolWindow();
        }
    }
}
