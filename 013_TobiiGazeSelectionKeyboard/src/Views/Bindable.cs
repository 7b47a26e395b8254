using System.Windows;

namespace Tobii.GazeSelection.Keyboard.Views
{
    /// <summary>
    /// A window's position as attached values that can be bound, since Window.Left and Window.Top
    /// are overridden whenever the window moves.
    /// </summary>
    public static class Bindable
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Bindable), new PropertyMetadata(0.0, OnPositionChanged));

        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Bindable), new PropertyMetadata(0.0, OnPositionChanged));

        public static double GetLeft(DependencyObject element)
        {
            return (double)element.GetValue(LeftProperty);
        }

        public static void SetLeft(DependencyObject element, double value)
        {
            element.SetValue(LeftProperty, value);
        }

        public static double GetTop(DependencyObject element)
        {
            return (double)element.GetValue(TopProperty);
        }

        public static void SetTop(DependencyObject element, double value)
        {
            element.SetValue(TopProperty, value);
        }

        private static void OnPositionChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var window = element as Window;
            if (window != null)
            {
                window.Left = GetLeft(window);
                window.Top = GetTop(window);
            }
        }
    }
}
