/*
 * Maps an integer grade to a semi-transparent solid brush for WPF bindings. Grades 1 to 3 get
 * their own color, and any other grade falls back to the first color.
 */
using System;
using System.Windows.Media;
using System.Windows.Data;

namespace Tobii.QuavaRia.Server.Presentation
{

    [ValueConversion(typeof(int), typeof(Brush))]
    public sealed class GradeToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Index 0 is the fallback color, and indexes 1 to 3 match grades 1 to 3, so GetBrush
        /// indexes by grade directly.
        /// </summary>
        private static Color[] _colors = new Color[] { Color.FromArgb(0x70, 0xE8, 0xF4, 0xFF), Color.FromArgb(0x40, 0xFF, 0, 0), Color.FromArgb(0x40, 0xFF, 0xFF, 0x00), Color.FromArgb(0x40, 0, 0xFF, 0x00) };

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is null or not a boxed int.
            return GetBrush((int) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public Brush GetBrush(int grade)
        {
            if (1 <= grade && grade <= 3)
            {
                // Each call creates a new brush.
                return new SolidColorBrush(_colors[grade]);
            }
            else
            {
                return new SolidColorBrush(_colors[0]);
            }
        }
    }
}
