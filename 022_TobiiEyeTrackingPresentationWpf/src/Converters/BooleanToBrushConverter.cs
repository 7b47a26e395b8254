using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Tobii.EyeTracking.Presentation.Wpf.Converters
{
    /// <summary>
    /// Boolean to brush converter
    /// 
    /// @ingroup EyeTrackingWPF_Utils
    /// </summary>
    [ValueConversion(typeof(Boolean), typeof(Brush))]
    class BooleanToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanToBrushConverter"/> class.
        /// </summary>
        public BooleanToBrushConverter()
        {
            // Both brushes default to Transparent, so a converter that nobody configures draws
            // nothing visible for either value.
            BrushForFalse = Brushes.Transparent;
            BrushForTrue = Brushes.Transparent;
        }

        /// <summary>
        /// Gets / sets the brush to use for value false.
        /// </summary>
        /// <value>The brush to use for value false.</value>
        public Brush BrushForFalse { get; set; }

        /// <summary>
        /// Gets / sets the brush to use for value true.
        /// </summary>
        /// <value>The brush to use for value true.</value>
        public Brush BrushForTrue { get; set; }

        /// <summary>
        /// Converts from a Boolean value to a brush.
        /// </summary>
        /// <param name="value">The current value.</param>
        /// <param name="targetType">The target type (icorrectly called input type).</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>A brush for the boolean value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Boolean))
                return DependencyProperty.UnsetValue;
            if (!(bool) value)
                return BrushForFalse;
            return BrushForTrue;
        }

        /// <summary>
        /// Converts from a brush to a boolean value.
        /// </summary>
        /// <param name="value">The current value.</param>
        /// <param name="targetType">The target type (icorrectly called input type).</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>A boolean value for the brush.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Brush))
                return false;
            // Brush does not overload ==, so this compares references. Only the exact BrushForTrue
            // instance maps back to true. With the defaults both properties hold
            // Brushes.Transparent, so that instance converts back to true.
            return (Brush) value == BrushForTrue;
        }
    }
}
