namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Converters
{
    #region

    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;

    #endregion

    /// <summary>
    /// Converts int values 1, 2 and 3 to Brush objects, 
    /// corresponding to red, yellow and green.
    /// </summary>
    [ValueConversion(typeof(int), typeof(Brush))]
    public sealed class GradeToBrushConverter : IValueConverter
    {
        #region

        /// <summary>
        /// Converts an int value ranging from 1 to 3 into either red, yellow or green, depending
        /// on the value.
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">not in use</param>
        /// <param name="parameter">not in use</param>
        /// <param name="culture">culture in use</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast needs a boxed int; a null value or any other type, including a
            // long or an enum, throws instead of reaching the default branch.
            switch ((int)value)
            {
                // Grade colours share alpha 64 out of 255, about 25% opacity, so the underlying
                // content stays visible.
                case 1:
                    {
                        // Red
                        return new SolidColorBrush(
                            Color.FromArgb(64, 255, 0, 0));
                    }

                case 2:
                    {
                        // Yellow
                        return new SolidColorBrush(
                            Color.FromArgb(64, 255, 255, 0));
                    }

                case 3:
                    {
                        // Green
                        return new SolidColorBrush(
                            Color.FromArgb(64, 0, 255, 0));
                    }

                // Any grade outside 1 to 3, including 0 and negatives, gets this light blue at
                // alpha 0x70 (112 of 255, about 44%).
                default:
                    {
                        // Blue
                        return new SolidColorBrush(
                            Color.FromArgb(0x70, 0xE8, 0xF4, 0xFF));
                    }
            }
        }

        /// <summary>
        /// Not in use in this converter
        /// </summary>
        /// <param name="value">ignored</param>
        /// <param name="targetType">ignored</param>
        /// <param name="parameter">ignored</param>
        /// <param name="culture">ignored</param>
        /// <returns>Does not return a value</returns>
        /// <exception cref="NotImplementedException">Always</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
