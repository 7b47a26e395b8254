/*
 * Exposes speed and precision as two sliders on a 0 to 7 scale, each starting at 4, with commands
 * that step them by one. LoadSettings copies both values from a settings model into the sliders
 * and SaveSettings copies them back, so the sliders hold an editable copy between those calls. The
 * commands are created before the sliders, which works because their lambdas read the sliders only
 * when run.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Taskbar.Model;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class ZoomSettingsViewModel : ViewModelBase, ISettingsViewModel
    {
        public ZoomSettingsViewModel()
        {
            InitializeCommands();
            InitializeViewModels();
        }

        public CoordinateControlledSliderViewModel PrecisionSetting { get; private set; }

        public CoordinateControlledSliderViewModel SpeedSetting { get; private set; }

        public ICommand IncreaseSpeedCommand { get; private set; }

        public ICommand DecreaseSpeedCommand { get; private set; }

        public ICommand IncreasePrecisionCommand { get; private set; }

        public ICommand DecreasePrecisionCommand { get; private set; }

        /// <summary>
        /// No range check happens here; the model's values go to the sliders as they are.
        /// </summary>
        public virtual void LoadSettings( ITaskbarSettingsModel model )
        {
            SpeedSetting.Value = model.Speed;
            PrecisionSetting.Value = model.Precision;
        }

        /// <summary>
        /// Writes both values back to the model and does not compare them with what was loaded.
        /// </summary>
        public virtual void SaveSettings( ITaskbarSettingsModel model )
        {
            model.Speed = SpeedSetting.Value;
            model.Precision = PrecisionSetting.Value;
        }

        private void InitializeViewModels()
        {
            // Both sliders share the same range, start value and tick placement; changing one does
            // not change the other.
            PrecisionSetting = new CoordinateControlledSliderViewModel
            {
                Value = 4,
                Maximum = 7,
                Minimum = 0,
                TickPlacement = TickPlacement.Both
            };
            SpeedSetting = new CoordinateControlledSliderViewModel
            {
                Value = 4,
                Maximum = 7,
                Minimum = 0,
                TickPlacement = TickPlacement.Both
            };
        }

        private void InitializeCommands()
        {
            // Each step is clamped to the slider's own range, so increasing at 7 keeps 7 and
            // decreasing at 0 keeps 0.
            IncreaseSpeedCommand = new DelegateCommand( () => { SpeedSetting.Value = Math.Min( SpeedSetting.Value + 1, SpeedSetting.Maximum ); } );
            DecreaseSpeedCommand = new DelegateCommand( () => { SpeedSetting.Value = Math.Max( SpeedSetting.Value - 1, SpeedSetting.Minimum ); } );

            // Precision uses the same clamped one-step rule as speed, bounded by the precision
            // slider's own minimum and maximum.
            IncreasePrecisionCommand =
                new DelegateCommand( () => { PrecisionSetting.Value = Math.Min( PrecisionSetting.Value + 1, PrecisionSetting.Maximum ); } );
            DecreasePrecisionCommand =
                new DelegateCommand( () => { PrecisionSetting.Value = Math.Max( PrecisionSetting.Value - 1, PrecisionSetting.Minimum ); } );
        }
    }
}
