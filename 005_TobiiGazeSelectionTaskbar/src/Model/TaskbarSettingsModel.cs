/*
 * Converts between user-facing values (switch use, speed, precision, typing speed and keyboard
 * options) and the lower-level values in the settings store. The constructor reads the store and
 * derives the user values. PersistSettings converts them back, stores them and writes the store to
 * file. The speed, precision and typing-speed formulas are inverses of each other, apart from the
 * integer truncation applied when writing. A store listener keeps UseSwitch current and raises
 * ActivationMethodChanged only when switch use actually flips.
 */
using System;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Taskbar.ViewModels;

namespace Tobii.GazeSelection.Taskbar.Model
{
    public class TaskbarSettingsModel : ITaskbarSettingsModel
    {
        private void OnActivationMethodChanged(object sender, SettingsChangedEventArgs<ActivationMethod> args)
        {
            var isSwitch = args.NewValue == ActivationMethod.Switch;
            // Changes between two non-switch methods leave UseSwitch unchanged, so no event is
            // raised.
            if (isSwitch == UseSwitch)
            {
                return;
            }

            UseSwitch = isSwitch;
            var handler = ActivationMethodChanged;
            if (handler != null)
            {
                handler.Invoke(this, new ActivationMethodEventArgs(UseSwitch));
            }
        }

        public bool UseSwitch { get; set; }
        public double Speed { get; set; }
        public double Precision { get; set; }   
        public string KeyboardLanguageFilePath { get; set; }
        public string KeyboardToPredictionLanguageMapping { get; set; }
        public bool PlaySoundOnKeyPress { get; set; }
        public bool UseWordPredictionWhenTyping { get; set; }
        public double TypingSpeed { get; set; }
        public bool MaximizeExpandableTasks { get; set; }
        public KeyboardSize KeyboardSize { get; set; }

        public event EventHandler<ActivationMethodEventArgs> ActivationMethodChanged;

        private readonly ISettingsStore _settingsStore;

        /// <summary>
        /// High-precision zoom lasts twice as long as standard zoom.
        /// </summary>
        private const double HighPrecisionMultiplier = 2.0;

        private const double SpeedFactor = 1.0;
        private const double SpeedMinValue = 1.0;
        private const double HighPrecisionSpeedMultiplier = 0.8;

        private const double PrecisionToZoomDurationFactor = 1400;
        private const double ZoomFactorMinValue = 3.0;
        private const double ZoomFactorStep = 0.5;

        private const double TypingSpeedRepeatMultiplierMinValue = 1.0;
        private const double TypingSpeedRepeatMultiplierMaxValue = 2.0;
        private const double TypingDelayMinValue = 200.0;
        private const double TypingDelayMaxValue = 2000.0;
        private const double TypingDelayExponentialFunctionBase = 1.3;
                
        public TaskbarSettingsModel(ISettingsStore store)
        {
            _settingsStore = store;
            // Registered before the initial read, so UseSwitch is kept in step with the store from
            // construction on.
            _settingsStore.RegisterSettingsChangedListener<ActivationMethod>(
                GazeSelectionSettings.ActivationMethod, OnActivationMethodChanged);
            ReadFromSettingsStore(_settingsStore);
        }

        public void PersistSettings()
        {
            WriteToSettingsStore(_settingsStore);
            // Values are put into the store first so that the file write sees them.
            SettingsStorageHandler.WriteSettingsToFile(_settingsStore);
        }

        private void WriteToSettingsStore(ISettingsStore settingsStore)
        {
            settingsStore.StoreValue(GazeSelectionSettings.ActivationMethod, UseSwitch ? ActivationMethod.Switch : ActivationMethod.Fixation);

            // A precision below 0.5 turns zoom off entirely.
            settingsStore.StoreValue(GazeSelectionSettings.BypassZoom, (Precision < 0.5));

            // Example: Speed 2 gives velocity 3.0 and a high-precision velocity of 2.4.
            var scalingVelocity = Speed * SpeedFactor + SpeedMinValue;
            settingsStore.StoreValue(GazeSelectionSettings.StandardScalingVelocity, scalingVelocity);
            settingsStore.StoreValue(GazeSelectionSettings.HighPrecisionScalingVelocity, scalingVelocity * HighPrecisionSpeedMultiplier);

            // Example: Speed 2 and Precision 1 give 1400 × 3.5 / 3 = 1633.3, truncated to 1633 ms;
            // high precision is then 3266 ms.
            var tmpStandardZoomDurationInMilliseconds = (int)(PrecisionToZoomDurationFactor * (ZoomFactorMinValue + ZoomFactorStep * Precision) / (SpeedMinValue + SpeedFactor * Speed));
            settingsStore.StoreValue(GazeSelectionSettings.StandardZoomDurationInMilliseconds, tmpStandardZoomDurationInMilliseconds);
            settingsStore.StoreValue(GazeSelectionSettings.HighPrecisionZoomDurationInMilliseconds, (int)(tmpStandardZoomDurationInMilliseconds * HighPrecisionMultiplier));

            settingsStore.StoreValue(GazeSelectionSettings.KeyboardSound, PlaySoundOnKeyPress);
            settingsStore.StoreValue(GazeSelectionSettings.UseWordPrediction, UseWordPredictionWhenTyping);
            settingsStore.StoreValue(GazeSelectionSettings.KeyboardSize, KeyboardSize);

            // This maps typing speed to a weight r. Speed 7 gives r=0, so the first timeout is 200
            // ms and the repeat multiplier is 2, for 400 ms. Speed 0 gives r=1, so both timeouts
            // are 2000 ms. Speeds outside 0 to 7 extrapolate beyond these bounds.
            var tmpRepeatIncreaseBase = (Math.Pow(TypingDelayExponentialFunctionBase, 7.0 - TypingSpeed) - 1.0) / (Math.Pow(TypingDelayExponentialFunctionBase, 7.0) - 1.0);
            var tmpFirstActivationTimeout = TypingDelayMinValue * (1 - tmpRepeatIncreaseBase) + TypingDelayMaxValue * tmpRepeatIncreaseBase;
            var tmpRepeatActivationTimeoutMultiplier = tmpRepeatIncreaseBase * TypingSpeedRepeatMultiplierMinValue + (1-tmpRepeatIncreaseBase) * TypingSpeedRepeatMultiplierMaxValue;
            settingsStore.StoreValue(GazeSelectionSettings.KeyboardFirstActivationTimeout, ((int)tmpFirstActivationTimeout));
            // The second timeout is derived only here; reading back uses only the first timeout.
            settingsStore.StoreValue(GazeSelectionSettings.KeyboardSecondActivationTimeout, ((int)(tmpRepeatActivationTimeoutMultiplier * tmpFirstActivationTimeout)));

            settingsStore.StoreValue(GazeSelectionSettings.KeyboardLanguageFilePath, KeyboardLanguageFilePath);
            settingsStore.StoreValue(GazeSelectionSettings.MaximizeExpandableTasks, MaximizeExpandableTasks);
            settingsStore.StoreValue(GazeSelectionSettings.KeyboardLanguageToWordPredictionLanguageMapping , KeyboardToPredictionLanguageMapping);
        }

        private void ReadFromSettingsStore(ISettingsStore settingsStore)
        {
            var activationMethod = settingsStore.GetValueOrDefault(GazeSelectionSettings.ActivationMethod);
            UseSwitch = activationMethod == ActivationMethod.Switch;

            var scalingVelocity = settingsStore.GetValueOrDefault(GazeSelectionSettings.StandardScalingVelocity);
            // Inverse of the velocity formula: a velocity of 3.0 gives Speed 2.
            Speed = (scalingVelocity - SpeedMinValue) / SpeedFactor;

            var standardZoomDurationInMilliseconds = settingsStore.GetValueOrDefault(GazeSelectionSettings.StandardZoomDurationInMilliseconds);
            // Depends on Speed computed just above, so the order of these reads matters. Example:
            // 1633 ms at Speed 2 gives (3.4993 − 3) / 0.5 ≈ 0.999, not exactly 1, because of the
            // truncation on write.
            Precision = ((standardZoomDurationInMilliseconds * (SpeedMinValue + SpeedFactor * Speed) / PrecisionToZoomDurationFactor) - ZoomFactorMinValue) / ZoomFactorStep;

            PlaySoundOnKeyPress = settingsStore.GetValueOrDefault(GazeSelectionSettings.KeyboardSound);
            UseWordPredictionWhenTyping = settingsStore.GetValueOrDefault(GazeSelectionSettings.UseWordPrediction);
            KeyboardSize = settingsStore.GetValueOrDefault(GazeSelectionSettings.KeyboardSize);

            var firstActivationTimeout = settingsStore.GetValueOrDefault(GazeSelectionSettings.KeyboardFirstActivationTimeout);
            // Inverse of the first-timeout formula using a base-1.3 logarithm: 200 ms gives log(1)
            // = 0, so TypingSpeed 7; 2000 ms gives log(1.3^7) = 7, so TypingSpeed 0.
            TypingSpeed = 7.0 - Math.Log((Math.Pow(TypingDelayExponentialFunctionBase, 7.0) - 1.0)*
                                   (firstActivationTimeout - TypingDelayMinValue)/(TypingDelayMaxValue - TypingDelayMinValue) + 1, 1.3);

            KeyboardLanguageFilePath = settingsStore.GetValueOrDefault(GazeSelectionSettings.KeyboardLanguageFilePath);
            KeyboardToPredictionLanguageMapping = settingsStore.GetValueOrDefault(GazeSelectionSettings.KeyboardLanguageToWordPredictionLanguageMapping);

            MaximizeExpandableTasks = settingsStore.GetValueOrDefault(GazeSelectionSettings.MaximizeExpandableTasks);
        }
    }
}
