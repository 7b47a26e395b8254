using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Tobii.EyeTracking.Presentation.Wpf.Converters
{
    /// <summary>
    /// Calibration data converter
    /// 
    /// @ingroup EyeTrackingWPF_Utils
    /// </summary>
    public class CalibDataConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts from Tobii XML scaled calibration plot data to actual geometry lines for a specific width and height.
        /// </summary>
        /// <param name="values">The values where index 0 is the calibration data geometry, index 1 is the width and index 2 is the height.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Points come in scaled to unit width and height and are multiplied by the target
            // size. For example, (0.5, 0.25) at 800 x 600 becomes (400, 150).
            if (values != null && values.Length == 3 && values[0] is GeometryCollection && values[1] is double && values[2] is double)
            {
                GeometryCollection lines = (GeometryCollection)values[0];
                double width = (double)values[1];
                double height = (double)values[2];

                // A new collection is built, so the source geometry is left unchanged and can be
                // rescaled again when the size changes.
                GeometryCollection newLines = new GeometryCollection();
                foreach (var g in lines)
                {
                    // Every item must be a LineGeometry; any other geometry type throws
                    // InvalidCastException.
                    LineGeometry line = (LineGeometry)g;
                    newLines.Add(new LineGeometry(new Point(line.StartPoint.X * width, line.StartPoint.Y * height), new Point(line.EndPoint.X * width, line.EndPoint.Y * height)));
                }

                return newLines;
            }
            // Input of the wrong shape gives an empty collection, so nothing is drawn.
            return new GeometryCollection();
        }

        /// <summary>
        /// Not implemented! Throws a NotImplementedException when called!
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
