using System;
using System.Windows;
using System.Windows.Controls;

namespace Tobii.QuavaRia.Server.Presentation
{
    /// <summary>
    /// Tells the user that gaze interaction is not licensed and takes an activation key. One
    /// window at a time is open.
    /// </summary>
    internal class LicensingWindow : Window
    {
        private static LicensingWindow _instance;

        private readonly Func<string, string> _activate;
        private readonly TextBlock _messageTextBlock = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) };
        private readonly StackPanel _keyPanel = new StackPanel();
        private readonly TextBox _keyTextBox = new TextBox { Margin = new Thickness(0, 4, 0, 8) };

        /// <param name="activate">Activates with a key; returns the reason of a refusal, or null.</param>
        private LicensingWindow(Func<string, string> activate)
        {
            _activate = activate;
            Title = "Tobii Gaze Interaction";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            var activateButton = new Button { Content = "Activate", HorizontalAlignment = HorizontalAlignment.Right, MinWidth = 80 };
            activateButton.Click += OnActivateClick;
            _keyPanel.Children.Add(new TextBlock { Text = "Activation key:" });
            _keyPanel.Children.Add(_keyTextBox);
            _keyPanel.Children.Add(activateButton);

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(_messageTextBlock);
            panel.Children.Add(_keyPanel);
            Content = panel;
            Closed += (sender, args) => _instance = null;
        }

        public static void ShowWindow(string reason, bool showActivationKey, Func<string, string> activate)
        {
            if (_instance == null)
            {
                _instance = new LicensingWindow(activate);
            }

            _instance._messageTextBlock.Text = "Gaze interaction is not licensed on this eye tracker." +
                (String.IsNullOrEmpty(reason) ? String.Empty : Environment.NewLine + reason);
            _instance._keyPanel.Visibility = showActivationKey ? Visibility.Visible : Visibility.Collapsed;
            _instance.Show();
            _instance.Activate();
        }

        public static void BringWindowToTop()
        {
            if (_instance != null)
            {
                _instance.Topmost = true;
                _instance.Activate();
                _instance.Topmost = false;
            }
        }

        public static void CloseWindow()
        {
            if (_instance != null)
            {
                _instance.Close();
            }
        }

        private void OnActivateClick(object sender, RoutedEventArgs e)
        {
            string refusal = _activate(_keyTextBox.Text.Trim());
            if (refusal == null)
            {
                Close();
            }
            else
            {
                _messageTextBlock.Text = refusal;
            }
        }
    }
}
