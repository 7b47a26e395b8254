using System.Windows;
using System.Windows.Controls;

namespace Tobii.QuavaRia.Server.Presentation
{
    /// <summary>
    /// A small topmost window that tells the user to wait while the server works.
    /// </summary>
    public class ProgressDialog : Window
    {
        private ProgressDialog(string title, string message)
        {
            Title = title;
            Width = 360;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStyle = WindowStyle.ToolWindow;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Topmost = true;
            ShowInTaskbar = false;

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) });
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 16 });
            Content = panel;
        }

        public static ProgressDialog ShowProgress(string title, string message)
        {
            var dialog = new ProgressDialog(title, message);
            dialog.Show();
            return dialog;
        }

        public void HideProgress()
        {
            Close();
        }
    }
}
