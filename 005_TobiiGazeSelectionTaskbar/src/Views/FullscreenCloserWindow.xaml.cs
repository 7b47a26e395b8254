/*
 * A window that starts its _scaleX and _scaleY storyboard resources each time it becomes visible,
 * and calls PreventFocus once it has loaded. Both handlers are attached in the constructor after
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Media.Animation;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Views;

namespace Tobii.GazeSelection.Taskbar.Views
{
    /// <summary>
    /// Interaction logic for FullscreenCloserWindow.xaml
    /// </summary>
    public partial class FullscreenCloserWindow
    {
        public FullscreenCloserWindow()
        {
            InitializeComponent();
            IsVisibleChanged += FullscreenCloserWindowIsVisibleChanged;
            Loaded += OnLoaded;
        }

        void FullscreenCloserWindowIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged also fires on hide, so this check limits the animations to the
            // window becoming visible.
            if (IsVisible)
            {
                var sbx = (Storyboard)FindResource("_scaleX");
                var sby = (Storyboard)FindResource("_scaleY");
                sbx.Begin();
                sby.Begin();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.PreventFocus();
        }
    }
}
