/*
 * Binding converter that adds the bound value to the converter parameter; for example, value 5
 * with parameter "10" yields 15.0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Tobii.GazeSelection.Common.Views
{
    public class DoubleOffsetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both operands are parsed with the binding's culture.
            var offset = System.Convert.ToDouble(value, culture);
            var d = System.Convert.ToDouble(parameter, culture);
            return d + offset;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
