namespace Tobii.QuavaRia.EyeControlOptions.PresentationLogic
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>A converter for an enumerator value to a visibility.</summary>
    [ValueConversion(typeof(object), typeof(Visibility))]
    internal class EnumValueToVisibilityConverter : IValueConverter
    {
        /// <summary>Converts an enumerator value to an invisible or visible, based on the enumerator index 
        /// in the supplied array and the bound value.</summary>
        /// <param name="value">The enumerator value.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The enumerator name that should be visible for the visible state to be used for value.</param>
        /// <param name="culture">The culture info.</param>
        /// <returns>A visibility.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both arguments are required. A null bound value throws instead of giving Hidden.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }

            // The comparison is ordinal and case-sensitive against the enum member name. A
            // parameter that is not a string fails on the cast.
            if (value.ToString().Equals((string)parameter, StringComparison.Ordinal))
            {
                return Visibility.Visible;
            }
            else
            {
                // Hidden keeps the element's layout space, unlike Collapsed.
                return Visibility.Hidden;
            }
        }

        /// <summary>Converting back is not supported.</summary>
        /// <param name="value">The value, here Visibility.</param>
        /// <param name="targetType">The type to cast to.</param>
        /// <param name="parameter">The converter parameter.</param>
        /// <param name="culture">The culture info.</param>
        /// <returns>Never returns.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This converter is one-way only, so bindings using it must not write back to the
            // source.
            throw new NotSupportedException(); 
        }
    }
}
