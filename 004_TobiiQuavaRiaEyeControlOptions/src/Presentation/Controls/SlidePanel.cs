using System.Windows;
using System.Windows.Controls;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Controls
{
    /// <summary>
    /// A panel kept hidden over its page until Show; Hide puts it away again.
    /// </summary>
    public class SlidePanel : UserControl
    {
        public SlidePanel()
        {
            Visibility = Visibility.Collapsed;
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
