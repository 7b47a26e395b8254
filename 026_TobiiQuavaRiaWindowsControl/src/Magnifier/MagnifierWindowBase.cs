using System.Windows;

namespace Tobii.QuavaRia.WindowsControl.Magnifier
{
    /// <summary>
    /// Base of the lens window: its position as animatable properties, which the window copies to
    /// Left and Top (Left and Top themselves cannot be animated smoothly).
    /// </summary>
    public class MagnifierWindowBase : Window
    {
        public static readonly DependencyProperty ResultingLeftProperty =
            DependencyProperty.Register("ResultingLeft", typeof(double), typeof(MagnifierWindowBase), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ResultingTopProperty =
            DependencyProperty.Register("ResultingTop", typeof(double), typeof(MagnifierWindowBase), new PropertyMetadata(0.0));

        public double ResultingLeft
        {
            get { return (double)GetValue(ResultingLeftProperty); }
            set { SetValue(ResultingLeftProperty, value); }
        }

        public double ResultingTop
        {
            get { return (double)GetValue(ResultingTopProperty); }
            set { SetValue(ResultingTopProperty, value); }
        }
    }
}
