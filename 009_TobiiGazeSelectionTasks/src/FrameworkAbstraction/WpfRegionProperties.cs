using System.Windows;

namespace Tobii.GazeSelection.FrameworkAbstraction
{
    /// <summary>
    /// Attached gaze state of an element that takes part in region interaction: HasGaze is true
    /// while the user looks at it.
    /// </summary>
    public static class WpfRegionProperties
    {
        public static readonly DependencyProperty HasGazeProperty =
            DependencyProperty.RegisterAttached("HasGaze", typeof(bool), typeof(WpfRegionProperties), new FrameworkPropertyMetadata(false));

        public static void SetHasGaze(DependencyObject element, bool value)
        {
            element.SetValue(HasGazeProperty, value);
        }
    }
}
