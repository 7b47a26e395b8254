/*
 * Code-behind for the main keyboard control; it only loads its XAML-defined content.
 */
namespace Tobii.GazeSelection.Keyboard.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Common;

    public partial class KeyboardView : UserControl
    {
        public KeyboardView()
        {
            InitializeComponent();
        }
    }
}
