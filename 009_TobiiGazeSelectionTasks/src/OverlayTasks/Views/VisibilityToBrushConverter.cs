/*
 * Converts a Visibility to a brush. Visible maps to VisibleBrush, and every other input maps to
 * InvisibleBrush, including Hidden, Collapsed, null or a value of another type.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.Views
{
    public class VisibilityToBrushConverter : IValueConverter
    {
        private SolidColorBrush _invisibleBrush = new SolidColorBrush(Colors.Transparent);
        public SolidColorBrush InvisibleBrush { get { return _invisibleBrush; } set {_invisibleBrush = value;} }

        private SolidColorBrush _visibleBrush = new SolidColorBrush(Color.FromRgb(89,89,89));
        public SolidColorBrush VisibleBrush {get {return _visibleBrush;} set { _visibleBrush = value; }}

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type check stops null or other types from throwing on the unboxing cast.
            if (value is Visibility && ((Visibility) value) == Visibility.Visible)
                return VisibleBrush;
            return InvisibleBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion works one way only.
            throw new NotSupportedException();
        }
    }
}
