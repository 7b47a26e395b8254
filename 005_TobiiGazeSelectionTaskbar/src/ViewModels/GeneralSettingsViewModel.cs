/*
 * Holds the general taskbar settings for a bound view: whether activation is by switch or by gaze,
 * and two 0–7 sliders for speed and precision. LoadSettings copies a model into these properties
 * and then raises ActivationMethodToggled, while SaveSettings writes them back. Commands either
 * flip the two activation flags and raise the event, or step a slider by one within its bounds.
 * The constructor builds the sliders, which LoadSettings, SaveSettings and the step commands all
 * dereference.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Taskbar.Model;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class GeneralSettingsViewModel : ViewModelBase, ISettingsViewModel
    {
        /// <summary>
        /// Carries the current UseSwitch value. It is raised after LoadSettings and after either
        /// activation command, but not when UseSwitch or UseGaze is set directly.
        /// </summary>
        public event EventHandler<ActivationMethodEventArgs> ActivationMethodToggled;

        bool _useSwitch;
        public bool UseSwitch
        {
            get { return _useSwitch; }
            set
            {
                _useSwitch = value;
                NotifyPropertyChanged(() => UseSwitch);
            }
        }

        bool _useGaze;
        public bool UseGaze
        {
            get { return _useGaze; }
            set
            {
                _useGaze = value;
                NotifyPropertyChanged(() => UseGaze);
            }
        }

        public CoordinateControlledSliderViewModel PrecisionSetting { get; private set; }

        public CoordinateControlledSliderViewModel SpeedSetting { get; private set; }

        public ICommand UseSwitchCommand { get; private set; }

        public ICommand UseGazeCommand { get; private set; }
        
        public ICommand IncreaseSpeedCommand { get; private set; }

        public ICommand DecreaseSpeedCommand { get; private set; }
        
        public ICommand IncreasePrecisionCommand { get; private set; }

        public ICommand DecreasePrecisionCommand { get; private set; }

        public GeneralSettingsViewModel()
        {
            InitializeCommands();
            InitializeViewModels();
        }

        public virtual void LoadSettings(ITaskbarSettingsModel model)
        {
            UseSwitch = model.UseSwitch;
            // The model stores only UseSwitch, so UseGaze is derived as its inverse. SaveSettings
            // likewise writes back only UseSwitch.
            UseGaze = !model.UseSwitch;
            SpeedSetting.Value = model.Speed;
            PrecisionSetting.Value = model.Precision;

            OnActivationMethodToggled();
        }

        public virtual void SaveSettings(ITaskbarSettingsModel model)
        {
            model.UseSwitch = UseSwitch;
            model.Speed = SpeedSetting.Value;
            model.Precision = PrecisionSetting.Value;
        }

        void OnActivationMethodToggled()
        {
            // Copies the delegate to a local so that a handler removed between the null check and
            // the call cannot cause a null invocation.
            var methodEvent = ActivationMethodToggled;
            if (methodEvent != null)
            {
                methodEvent(this, new ActivationMethodEventArgs(UseSwitch));                
            }
        }

        void InitializeViewModels()
        {
            // Both sliders start at 4 in the range 0–7, and LoadSettings later overwrites Value
            // from the model.
            PrecisionSetting = new CoordinateControlledSliderViewModel
            {
                Value = 4,
                Maximum = 7,
                Minimum = 0,
                TickPlacement = TickPlacement.Both,
            };

            SpeedSetting = new CoordinateControlledSliderViewModel
            {
                Value = 4,
                Maximum = 7,
                Minimum = 0,
                TickPlacement = TickPlacement.Both,
            };
        }

        void InitializeCommands()
        {
            UseSwitchCommand = new DelegateCommand(() =>
            {
                // Both flags are set so that the two options stay mutually exclusive for bound
                // views.
                UseSwitch = true;
                UseGaze = false;
                OnActivationMethodToggled();
            });

            UseGazeCommand = new DelegateCommand(() =>
            {
                UseGaze = true;
                UseSwitch = false;
                OnActivationMethodToggled();
            });

            // The step is clamped: at Value 7 with Maximum 7, Math.Min(8, 7) leaves it at 7. The
            // decrease commands clamp at Minimum 0 in the same way.
            IncreaseSpeedCommand = new DelegateCommand(() => SpeedSetting.Value = Math.Min(SpeedSetting.Value + 1, SpeedSetting.Maximum));

            DecreaseSpeedCommand = new DelegateCommand(() => SpeedSetting.Value = Math.Max(SpeedSetting.Value - 1, SpeedSetting.Minimum));

            IncreasePrecisionCommand = new DelegateCommand(() => PrecisionSetting.Value = Math.Min(PrecisionSetting.Value + 1, PrecisionSetting.Maximum));

            DecreasePrecisionCommand = new DelegateCommand(() => PrecisionSetting.Value = Math.Max(PrecisionSetting.Value - 1, PrecisionSetting.Minimum));
        }
    }
}
