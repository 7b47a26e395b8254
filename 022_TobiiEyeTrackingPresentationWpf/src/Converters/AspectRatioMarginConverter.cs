using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Tobii.EyeTracking.Presentation.Wpf.Converters
{
    /// <summary>
    /// Aspect ratio margin converter
    /// 
    /// @ingroup EyeTrackingWPF_Utils
    /// </summary>
    class AspectRatioMarginConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts function, converts values of width, height and aspect ratio to control the inside margins
        /// of a control so it looks like it has the given aspect ratio, scaled into a constrained space
        /// inside with a uniform inside margin.
        /// </summary>
        /// <param name="values">The three values. Index 0 = width, index 1 = height and index 2 = aspect ratio.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter (minimum margin).</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Thickness.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing, extra or non-double value gives a zero Thickness.
            if (values != null && values.Length == 3)
            {
                if (values[0] is double &&
                    values[1] is double &&
                    values[2] is double)
                {
                    // Parsed with the invariant culture, so "10.5" reads the same under any UI
                    // culture. A null parameter gives 0, and non-numeric text throws
                    // FormatException.
                    var minMargin = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
                    Thickness thickness = new Thickness(minMargin);

                    var controlWidth = (double)values[0];
                    var controlHeight = (double)values[1];
                    var aspectRatio = (double)values[2];

                    // Example: width 800, height 400, ratio 4/3, minMargin 10. expectedAspectWidth
                    // is 400 * 4/3 - 20 ≈ 513.3, which is below 800. Left and right become (800 -
                    // 513.3) / 2 ≈ 143.3, and top and bottom stay 10.
                    var expectedAspectWidth = controlHeight * aspectRatio - minMargin * 2;
                    var expectedAspectHeight = controlWidth / aspectRatio - minMargin * 2;

                    // Horizontal padding is tried first. Vertical padding applies only when the
                    // width already fits, and the sides not adjusted keep minMargin.
                    if (expectedAspectWidth < controlWidth)
                    {
                        var margin = Math.Max((controlWidth - expectedAspectWidth) / 2, minMargin);
                        thickness.Left = margin;
                        thickness.Right = margin;
                    }
                    else if (expectedAspectHeight < controlHeight)
                    {
                        var margin = Math.Max((controlHeight - expectedAspectHeight) / 2, minMargin);
                        thickness.Top = margin;
                        thickness.Bottom = margin;
                    }
                    return thickness;
                }
            }
            return new Thickness();
        }

        /// <summary>
        /// Not implemented converting back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Nothing; always throws.</returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
