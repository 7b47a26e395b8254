/*
 * Maps a bool to one of two configurable Visibility values, and maps a Visibility back to true
 * only when it equals TrueVisibility.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Converters
{
    /// <summary>
    /// Converts boolean values to visibilities where the resulting visibility can be configured via properties.
    /// </summary>
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public sealed class ConfigurableBooleanVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The defaults give the usual mapping: true shows the element, and false collapses it so
        /// it takes no layout space.
        /// </summary>
        public ConfigurableBooleanVisibilityConverter()
        {
            TrueVisibility = Visibility.Visible;
            FalseVisibility = Visibility.Collapsed;
        }

        public Visibility TrueVisibility { get; set; }

        public Visibility FalseVisibility { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (Boolean)value ? TrueVisibility : FalseVisibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value other than TrueVisibility converts back to false, including Hidden under
            // the defaults.
            return (Visibility)value == TrueVisibility;
        }
    }
}
