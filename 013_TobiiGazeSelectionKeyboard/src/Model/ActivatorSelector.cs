/*
 * Routes activation registrations to one of two inner activation controllers. It picks the switch
 * controller when the stored ActivationMethod setting equals Switch, and the fixation controller
 * otherwise. The constructor registers a weak settings listener and picks the first controller.
 * Each later change of the setting moves any registered action from the old controller to the new
 * one, keeping its repeat and interval flags. Only one action can be registered at a time.
 */
using System;
using Tobii.GazeSelection.Common.Settings;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Keyboard.Model
{
    public class ActivatorSelector : DisposableBase, IActivationController
    {
        private readonly ISettingsStore _settingsStore;
        private readonly IActivationController _switchActivator;
        private readonly IActivationController _fixationActivator;

        private IActivationController _activator;

        private Action _action;
        private bool _repeat;
        private bool _setLongInterval;

        private object _activationMethodSettingToken;

        public ActivatorSelector(ISettingsStore settingsStore, IActivationController switchActivator,
            IActivationController fixationActivator)
        {
            if (settingsStore == null)
                throw new ArgumentNullException("settingsStore");
            if (switchActivator == null)
                throw new ArgumentNullException("switchActivator");
            if (fixationActivator == null)
                throw new ArgumentNullException("fixationActivator");

            _settingsStore = settingsStore;
            _activationMethodSettingToken = _settingsStore.RegisterWeakSettingsChangedListener<ActivationMethod>(GazeSelectionSettings.ActivationMethod, ActivationMethodChangedCallback);
            _switchActivator = switchActivator;
            _fixationActivator = fixationActivator;

            // _action is still null here, so this only chooses the first controller and
            // re-registers nothing.
            UpdateCurrentActivator();
        }

        public void RegisterForActivation(Action action, bool repeat, bool alwaysUseSecondaryActivationInterval)
        {
            // A second registration without UnregisterActivation in between throws.
            // UpdateCurrentActivator therefore unregisters before it registers again.
            if (_action != null)
                throw new InvalidOperationException("Action already registered, can't register new action until UnregisterActivation has been called.");
            _action = action;
            // The flags are kept so UpdateCurrentActivator can repeat the same registration on the
            // other controller after the activation method changes.
            _repeat = repeat;
            _setLongInterval = alwaysUseSecondaryActivationInterval;
            _activator.RegisterForActivation(_action, repeat, alwaysUseSecondaryActivationInterval);
        }

        public void UnregisterActivation()
        {
            // Calling this with nothing registered does nothing, so repeated calls leave the inner
            // controller untouched.
            if (_action == null)
                return;

            _action = null;
            _activator.UnregisterActivation();
        }

        protected override void Dispose(bool disposeManaged)
        {
            // The inner controller is unregistered only if an action is still registered.
            if (disposeManaged && _action != null)
            {
                _activator.UnregisterActivation();
            }
            base.Dispose(disposeManaged);
        }

        private void ActivationMethodChangedCallback(object sender, SettingsChangedEventArgs<ActivationMethod> e)
        {
            UpdateCurrentActivator();
        }

        private void UpdateCurrentActivator()
        {
            // The action is captured before UnregisterActivation clears _action. Unregistering
            // leaves _repeat and _setLongInterval as they were, so the replay below uses the
            // original flags.
            var action = _action;
            if (action != null)
                UnregisterActivation();
            _activator = _settingsStore.GetValueOrDefault<ActivationMethod>(GazeSelectionSettings.ActivationMethod) ==
                         ActivationMethod.Switch
                ? _switchActivator
                : _fixationActivator;

            if (action != null)
            {
                // _action was cleared above, so the guard in RegisterForActivation lets this
                // registration on the newly selected controller through.
                RegisterForActivation(action, _repeat, _setLongInterval);
            }
        }

    }
}
