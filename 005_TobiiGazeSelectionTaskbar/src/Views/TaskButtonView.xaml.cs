/*
 * Code-behind for the task button view, whose constructor only loads the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Taskbar.ViewModels;

namespace Tobii.GazeSelection.Taskbar.Views
{
    /// <summary>
    /// Interaction logic for TaskButtonView.xaml
    /// </summary>
    public partial class TaskButtonView
    {
        public TaskButtonView()
        {
            InitializeComponent();
        }
    }
}
