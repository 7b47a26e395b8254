using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ZalreRia.EyeAssist.RegionInteraction.Views.Feedback
{
    /// <summary>
    /// A transparent, click-through, topmost window over the eye-tracked screen that hosts the
    /// focus feedback of its FeedbackViewModel. It shows itself once it is given a data context.
    /// </summary>
    public class FeedbackWindow : Window
    {
        public FeedbackWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            Focusable = false;
            IsHitTestVisible = false;
            Topmost = true;

            var content = new ContentControl { IsHitTestVisible = false };
            content.SetBinding(ContentControl.ContentProperty, new Binding("FocusFeedback"));
            Content = content;

            SetBinding(LeftProperty, new Binding("ScreenBounds.Left"));
            SetBinding(TopProperty, new Binding("ScreenBounds.Top"));
            SetBinding(WidthProperty, new Binding("ScreenBounds.Width"));
            SetBinding(HeightProperty, new Binding("ScreenBounds.Height"));

            DataContextChanged += (sender, args) =>
            {
                if (args.NewValue != null && !IsVisible)
                {
                    Show();
                }
            };
        }
    }
}
