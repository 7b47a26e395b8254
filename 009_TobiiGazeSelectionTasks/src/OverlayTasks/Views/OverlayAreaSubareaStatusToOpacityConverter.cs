/*
 * Multi-binding converter that maps a subarea status to an opacity. Each status has a default
 * opacity that can be set, and for Selected the second bound value can override it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.Views
{
    public class OverlayAreaSubareaStatusToOpacityConverter : IMultiValueConverter
    {
        private double _idleOpacity = 0.85;
        public double IdleOpacity { get { return _idleOpacity; } set { _idleOpacity = value; } }

        private double _selectedOpacity = 0.95;
        public double SelectedOpacity {get {return _selectedOpacity;} set {_selectedOpacity = value;}}

        private double _activeOpacity = 0.65;
        public double ActiveOpacity {get {return _activeOpacity;} set {_activeOpacity = value;}}


        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A first value that is not a status, including null, falls through to IdleOpacity.
            if (values[0] is OverlayAreaSubareaStatus)
            {
                switch ((OverlayAreaSubareaStatus) values[0])
                {
                    case OverlayAreaSubareaStatus.Idle:
                        return IdleOpacity;
                    case OverlayAreaSubareaStatus.Selected:
                        // A double in the second value wins: {Selected, 0.5} gives 0.5, while
                        // {Selected} alone gives SelectedOpacity, 0.95 by default.
                        return values.Length > 1 && values[1] is double ? values[1] : SelectedOpacity; // workaround for subareas
                    case OverlayAreaSubareaStatus.Active:
                        return ActiveOpacity;
                }
            }

            // Also reached by any status value outside the three handled cases.
            return IdleOpacity;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Conversion works one way only.
            throw new NotSupportedException();
        }
    }
}
