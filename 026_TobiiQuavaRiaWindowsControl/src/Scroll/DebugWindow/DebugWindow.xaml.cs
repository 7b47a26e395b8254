/*
 * Builds the window from its markup and binds its contents to the given view model through
 * DataContext.
 */
using System.Windows;

namespace Tobii.QuavaRia.WindowsControl.Scroll.DebugWindow
{
    /// <summary>
    /// Interaction logic for DebugWindow.xaml
    /// </summary>
    public partial class DebugWindow
    {
        public DebugWindow(DebugWindowViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
