using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Converters
{
    /// <summary>
    /// Subtracts parameter from the input value and returns the result.
    /// </summary>
    public class DoubleSubtractionConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// One instance is shared by every XAML use, which works because the converter holds no
        /// state.
        /// </summary>
        private static DoubleSubtractionConverter _converter;

        /// <summary>
        /// Method required by MarkupExtension.
        /// </summary>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The lazy set is not locked; two threads racing here would at worst each build an
            // instance with identical behaviour.
            return _converter ?? (_converter = new DoubleSubtractionConverter()); 
        }

        /// <summary>
        /// Method required by IValueConverter. Defines the calculation of the conversion.
        /// </summary>
        /// <param name="value">The value to convert, in this case a double.</param>
        /// <param name="targetType"></param>
        /// <param name="parameter">The value to subtract, in this case a double.</param>
        /// <param name="culture"></param>
        /// <returns>The result from the operation.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {         
            // Both casts unbox, so value and parameter must be boxed doubles. A parameter written
            // as a plain XAML string (ConverterParameter=10) throws; it has to be given as a
            // double, for example through x:Static or a sys:Double resource.
            double val1 = (double)value;
            double val2 = (double)parameter;

            // For example, a value of 200 with a parameter of 30 gives 170. A negative result is
            // returned as is.
            return val1 - val2;
        }

        /// <summary>
        /// Method required by IValueConverter. Not supported.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
