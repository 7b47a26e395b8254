using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Server.Presentation
{
    /// <summary>
    /// Shown over a region the moment it is activated: a filled circle the size of the feedback.
    /// </summary>
    public class ActivationIndicator : ContentControl
    {
        public static readonly DependencyProperty FeedbackSettingsProperty =
            DependencyProperty.Register("FeedbackSettings", typeof(FeedbackSettings), typeof(ActivationIndicator), new UIPropertyMetadata(null));

        public ActivationIndicator()
        {
            Visibility = Visibility.Hidden;
            Content = new Ellipse { Fill = new SolidColorBrush(Color.FromArgb(0xC0, 0x00, 0x9C, 0xDE)) };
        }

        public FeedbackSettings FeedbackSettings
        {
            get { return (FeedbackSettings)GetValue(FeedbackSettingsProperty); }
            set { SetValue(FeedbackSettingsProperty, value); }
        }
    }
}
