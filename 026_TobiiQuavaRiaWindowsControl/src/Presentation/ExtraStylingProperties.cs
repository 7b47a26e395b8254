/*
 * Registers an attached nullable AlignmentX property, LeftRightStyle, with a null default, and
 * provides the static getter and setter that read and write it on any DependencyObject.
 */
using System.Windows;
using System.Windows.Media;

namespace Tobii.QuavaRia.WindowsControl.Presentation
{
    public static class ExtraStylingProperties
    {
        public static readonly DependencyProperty LeftRightStyleProperty =
            DependencyProperty.RegisterAttached("LeftRightStyle", typeof(AlignmentX?), typeof(ExtraStylingProperties),
                new UIPropertyMetadata(null));

        public static AlignmentX? GetLeftRightStyle(DependencyObject obj)
        {
            return (AlignmentX?)obj.GetValue(LeftRightStyleProperty);
        }

        public static void SetLeftRightStyle(DependencyObject obj, AlignmentX? value)
        {
            obj.SetValue(LeftRightStyleProperty, value);
        }
    }
}
