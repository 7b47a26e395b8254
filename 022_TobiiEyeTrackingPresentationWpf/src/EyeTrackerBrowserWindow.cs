using System.Windows;
using System.Windows.Controls;
using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Presentation.Wpf.Controls;

namespace Tobii.EyeTracking.Presentation.Wpf
{
    /// <summary>
    /// Lets the user pick the eye tracker to connect to among those the browser finds; the one at
    /// the given address is selected when it appears.
    /// </summary>
    public class EyeTrackerBrowserWindow : Window
    {
        private readonly DranemexBrowserControl _browserControl;

        public EyeTrackerBrowserWindow(IDranemexBrowser browser, string selectedHostName)
        {
            Title = "Select Eye Tracker";
            Width = 480;
            Height = 360;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            _browserControl = new DranemexBrowserControl(browser) { AutoSelectionHostName = selectedHostName };

            var okButton = new Button { Content = "OK", IsDefault = true, MinWidth = 80, Margin = new Thickness(0, 0, 8, 0) };
            okButton.Click += (sender, args) => DialogResult = SelectedItem != null;
            var cancelButton = new Button { Content = "Cancel", IsCancel = true, MinWidth = 80 };

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(8) };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);

            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(_browserControl);
            Content = panel;

            Loaded += (sender, args) => _browserControl.StartBrowsing();
            Closed += (sender, args) => _browserControl.StopBrowsing();
        }

        /// <summary>
        /// The eye tracker the user picked.
        /// </summary>
        public IDranemexInfo SelectedItem
        {
            get { return _browserControl.SelectedItem; }
        }
    }
}
