/*
 * Backs a slider whose value is set through a command rather than written directly. The command
 * copies its double parameter into Value only while Enabled is true. Every setter raises
 * property-change notifications so bound views refresh. Changing Minimum or Maximum also announces
 * TickCount, and changing Enabled also announces the derived SliderOpacity.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class CoordinateControlledSliderViewModel : ViewModelBase
    {
        private double _value;
        private double _minimum;
        private double _maximum;
        private bool _enabled;
        private TickPlacement _tickPlacement;

        public CoordinateControlledSliderViewModel()
        {
            Enabled = true;
            // The model starts enabled, set just above. While disabled, the command drops incoming
            // values. The parameter is not clamped to Minimum and Maximum, so any double the view
            // sends becomes Value.
            SelectSliderValueCommand = new DelegateCommand<double>(parameter =>
            {
                if (Enabled)
                {
                    Value = parameter;
                }
            });
        }

        public ICommand SelectSliderValueCommand { get; private set; }

        public TickPlacement TickPlacement
        {
            get { return _tickPlacement; }
            set
            {
                _tickPlacement = value;
                NotifyPropertyChanged(() => TickPlacement);
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                NotifyPropertyChanged(() => Enabled);
                NotifyPropertyChanged(() => SliderOpacity);
            }
        }

        public double SliderOpacity
        {
            get
            {
                // Derived from Enabled only, which is why the Enabled setter raises
                // SliderOpacity's change as well.
                return Enabled ? 1 :0.2;
            }
        }

        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                NotifyPropertyChanged(() => Value);
            }
        }

        public double Minimum
        {
            get { return _minimum; }
            set
            {
                _minimum = value;
                NotifyPropertyChanged(() => Minimum);
                NotifyPropertyChanged(() => TickCount);
            }
        }

        public double Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                NotifyPropertyChanged(() => Maximum);
                NotifyPropertyChanged(() => TickCount);
            }
        }

        [SuppressMessage("Gaze.ElementGaze", "GSC0091:NoAllocationsInPropertyGettersRule", Justification = "Reviewed. Suppression is OK here - ElementGaze.")]
        public IEnumerable<double> Ticks
        {
            get
            {
                // Yields from Minimum in steps of 1 while below Maximum + 1, so Minimum 0 and
                // Maximum 4 give 0, 1, 2, 3, 4. A Maximum more than one below Minimum yields
                // nothing.
                for (double i = _minimum; i < _maximum + 1; i++)
                {
                    yield return i;
                }
            }
        }

        public int TickCount
        {
            // Counts the inclusive range truncated to int: Minimum 0 and Maximum 4 give 4 - 0 + 1
            // = 5, matching the Ticks sequence for whole-number bounds.
            get { return (int)(_maximum - _minimum + 1); }
        }
    }
}
