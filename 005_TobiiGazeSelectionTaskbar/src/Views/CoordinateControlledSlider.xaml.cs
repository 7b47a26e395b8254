/*
 * Code-behind for a XAML-defined slider control; the constructor only loads the markup and adds no
 * logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Tobii.GazeSelection.Taskbar.ViewModels;

namespace Tobii.GazeSelection.Taskbar.Views
{
    /// <summary>
    /// Interaction logic for CoordinateControlledSlider.xaml
    /// </summary>
    public partial class CoordinateControlledSlider
    {
        public CoordinateControlledSlider()
        {
            InitializeComponent();
        }
    }
}
