/*
 * Activates the focused object when a switch device reports a button click, or when a keyboard key
 * configured in server settings is pressed. Both switch buttons and the key lead to the
 * interaction manager's Activate call, and all are gated by Enabled, which starts false. Server
 * settings are read at construction and on each settings change, moving the keyboard handler to
 * whatever key is configured. UpdateSwitchSettings separately tunes the switch device's click
 * filtering.
 */
using System;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.PlatformServices.Input;
using Tobii.QuavaRia.Server.Input;
using Forms = System.Windows.Forms;

namespace Tobii.QuavaRia.Server.Interaction.Activation
{
    public class SwitchActivationEngine : IActivationEngine
    {
        public SwitchActivationEngine(
            ServerInteractionManager interactionManager,
            IProvideSettings settingsProvider,
            IInputAggregator inputAggregator,
            IErrorReportingService errorReportingService)
        {
            if (interactionManager == null)
                throw new ArgumentNullException("interactionManager");
            if (settingsProvider == null)
                throw new ArgumentNullException("settingsProvider");
            if (inputAggregator == null)
                throw new ArgumentNullException("inputAggregator");
            if (errorReportingService == null)
                throw new ArgumentNullException("errorReportingService");

            _interactionManager = interactionManager;
            _errorReportingService = errorReportingService;

            _settingsProvider = settingsProvider;
            _settingsProvider.ServerSettingsChanged += _settingsProvider_ServerSettingsChanged;

            _inputAggregator = inputAggregator;
            // Logs how many switch devices the aggregator knows of at construction.
            _errorReportingService.LogDebugFormat("SwitchActivationEngine found {0} devices.", _inputAggregator.Switch.DeviceInfo.Count);
            // Both buttons share one handler, so either one activates in the same way.
            _inputAggregator.Switch.AddClickHandler(SwitchButton.Button1, OnSwitchClick);
            _inputAggregator.Switch.AddClickHandler(SwitchButton.Button2, OnSwitchClick);

            ReloadServerSettings();
        }

        #region Event handling

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _settingsProvider.ServerSettingsChanged -= _settingsProvider_ServerSettingsChanged;
                _inputAggregator.Switch.RemoveClickHandler(SwitchButton.Button1, OnSwitchClick);
                _inputAggregator.Switch.RemoveClickHandler(SwitchButton.Button2, OnSwitchClick);
                if (_switchKeyActivation != null)
                {
                    // Detaches the key handler for the currently stored key, whether or not it was
                    // enabled.
                    _inputAggregator.Keyboard.RemoveClickHandler(_switchKeyActivation.Key, OnKeyboardKeyPress);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void UpdateSwitchSettings(SwitchSettings settings) 
        {
            _errorReportingService.LogDebug("Switch settings updated.");
            if (settings == null)
            {
                _inputAggregator.Switch.FilterOptions = InputDeviceFilterOptions.NoFilter;
            }
            else
            {
                // Each filter flag is set only for a positive duration, and a null duration
                // compares false. For example, a 200 ms press and no repeat gives only
                // FilterOnDuration, with the repeat duration stored as 0.
                _inputAggregator.Switch.FilterOptions = (settings.ClickPressDurationMs > 0 ? InputDeviceFilterOptions.FilterOnDuration : 0) |
                                                        (settings.ClickRepeatDurationMs > 0 ? InputDeviceFilterOptions.FilterRepeatClicks : 0);
                _inputAggregator.Switch.ClickPressDurationMs = settings.ClickPressDurationMs.GetValueOrDefault();
                _inputAggregator.Switch.ClickRepeatDurationMs = settings.ClickRepeatDurationMs.GetValueOrDefault();
            }
        }

        private void ReloadServerSettings()
        {
            var settings = _settingsProvider.GetServerSettings();
            // Missing key settings are filled with a disabled Space default and written back, so
            // later reads find a value.
            if (settings.SwitchKeyActivation == null)
            {
                settings.SwitchKeyActivation = new SwitchKeyActivation()
                {
                    IsEnabled = false,
                    Key = Forms.Keys.Space
                };
                _settingsProvider.Update(settings);
            }
            // The old key's handler is removed first, so a changed key does not leave the previous
            // key still activating.
            if (_switchKeyActivation != null)
            {
                _inputAggregator.Keyboard.RemoveClickHandler(_switchKeyActivation.Key, OnKeyboardKeyPress);
            }
            _switchKeyActivation = settings.SwitchKeyActivation;

            if (_switchKeyActivation.IsEnabled)
            {
                _inputAggregator.Keyboard.AddClickHandler(_switchKeyActivation.Key, OnKeyboardKeyPress);
            }
            else
            {
                _inputAggregator.Keyboard.RemoveClickHandler(_switchKeyActivation.Key, OnKeyboardKeyPress);
            }
        }

        private void OnSwitchClick(object sender, InputDeviceEventArgs e)
        {
            // Only ButtonClick triggers activate; other switch events reaching the handler are
            // ignored.
            if (Enabled && e.Trigger == InputDeviceEvent.ButtonClick)
            {
                _interactionManager.Activate(this);
            }
        }

        private void OnKeyboardKeyPress(object sender, InputDeviceEventArgs e)
        {
            // Any event the keyboard delivers for the configured key activates, with no trigger
            // check.
            if (Enabled)
            {
                _interactionManager.Activate(this);
            }
        }

        private void _settingsProvider_ServerSettingsChanged(object sender, ServerSettingsChangedEventArgs e)
        {
            ReloadServerSettings();
        }

        #endregion

        #region IActivationEngine members

        public ActivationMethod Method
        {
            get { return ActivationMethod.Switch; }
        }

        /// <summary>
        /// Handlers stay registered whatever this value is; it only gates whether they call
        /// Activate.
        /// </summary>
        public bool Enabled { get; set; }

        #endregion

        private readonly ServerInteractionManager _interactionManager;
        private readonly IProvideSettings _settingsProvider;
        private readonly IInputAggregator _inputAggregator;
        private readonly IErrorReportingService _errorReportingService;
        /// <summary>
        /// The last key settings applied, kept so the handler can be detached from the right key on
        /// reload or dispose.
        /// </summary>
        private SwitchKeyActivation _switchKeyActivation;
    }
}
