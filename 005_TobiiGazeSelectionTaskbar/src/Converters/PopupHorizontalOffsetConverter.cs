/*
 * Computes the horizontal offset of a popup from three bound values: the dock side, the width of
 * the viewbox and the rendered width of its container. The result is returned as a double, and the
 * offset's sign follows the dock side. If any binding is still unset, the result is NaN.
 * ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.Taskbar.Converters
{
    public class PopupHorizontalOffsetConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object ret = -1;

            // Fewer than three values is a caller error, so it throws; values beyond the third are
            // ignored.
            if (values.Length < 3)
            {
                throw new ArgumentException("Values provided to the converter must be (in order): DockSide, width of the viewbox where the tasks and popup are placed, width of the container of the viewbox.");
            }

            // Unresolved bindings yield NaN instead of failing the casts below.
            if (values.FirstOrDefault(v => v == DependencyProperty.UnsetValue) != null)
            {
                return Double.NaN;
            }

            var dockSide = (TaskbarDockSide)values[0];
            var viewboxWidth = (double)values[1];
            var renderedWidth = (double)values[2];
            // Example: Right, viewbox 200, rendered 100 gives -100, scaled by 0.5 to -50, returned
            // as -51; Left gives 100, then 50, returned as 51.
            var totalOffset = (dockSide == TaskbarDockSide.Right) ? renderedWidth - viewboxWidth : viewboxWidth - renderedWidth;
            // Double arithmetic: a zero viewbox width gives an infinite or NaN factor, not an
            // exception.
            var scaleFactor = renderedWidth / viewboxWidth;
            totalOffset *= scaleFactor;

            ret = ((dockSide == TaskbarDockSide.Right) ? totalOffset - 1 : totalOffset + 1);

            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
