/*
 * Turns a running timer into an activation source: after registration the timer's ticks call the
 * registered action, either once or repeatedly. The first and second activation timeouts come from
 * settings and are kept current by weak change listeners. Registration and unregistration must
 * alternate, because a second registration throws. When a coordinate provider is present, an
 * activation only fires if a gaze coordinate has arrived since the previous activation.
 */
using System;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Keyboard.Model
{
    public class TimerDelayedActivator : IActivationController
    {
        /// <summary>
        /// Static, so every instance shares these values and each constructor overwrites them with
        /// the current settings.
        /// </summary>
        private static TimeSpan firstActivationTimeout;
        private static TimeSpan secondActivationTimeout;

        private readonly ITimestampedTimer _timer;
        private readonly ISettingsStore _settingsStore;
        private readonly ICoordinateProvider _coordinateProvider;

        private Action _action;
        private bool _shouldSetSecondaryActivationInterval;
        private bool _repeat;
        private bool _isRepeatedActivate;
        private DateTime _previousActivationTimestamp;
        /// <summary>
        /// Tokens from the weak listener registrations, held in fields so the subscriptions stay
        /// alive as long as this activator.
        /// </summary>
        private object _keyboardFirstActivationTimeoutToken;
        private object _keyboardSecondActivationTimeoutToken;
        private bool _alwaysUseSecondaryActivationInterval;

        public TimerDelayedActivator(ITimestampedTimer timer, ISettingsStore settingsStore, ICoordinateProvider coordinateProvider)
        {
            if (timer == null)
            {
                throw new ArgumentNullException("timer");
            }

            _timer = timer;

            firstActivationTimeout = TimeSpan.FromMilliseconds(settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.KeyboardFirstActivationTimeout));
            secondActivationTimeout = TimeSpan.FromMilliseconds(settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.KeyboardSecondActivationTimeout));

            _settingsStore = settingsStore;
            _keyboardFirstActivationTimeoutToken = _settingsStore.RegisterWeakSettingsChangedListener<int>(GazeSelectionSettings.KeyboardFirstActivationTimeout, OnKeyboardFirstActivationTimeoutChanged);
            _keyboardSecondActivationTimeoutToken = _settingsStore.RegisterWeakSettingsChangedListener<int>(GazeSelectionSettings.KeyboardSecondActivationTimeout, OnKeyboardSecondActivationTimeoutChanged);

            _coordinateProvider = coordinateProvider;
        }

        public void RegisterForActivation(Action action, bool repeat, bool alwaysUseSecondaryActivationInterval)
        {
            if (_action != null)
            {
                throw new InvalidOperationException("Action already registered, can't register new action until UnregisterActivation has been called.");
            }
            _action = action;
            _shouldSetSecondaryActivationInterval = true;
            _alwaysUseSecondaryActivationInterval = alwaysUseSecondaryActivationInterval;
            _repeat = repeat;
            _isRepeatedActivate = false;
            // Example with first = 800 ms and second = 400 ms, not always-secondary: the
            // registration assigns 800, the first tick assigns 400, and every later tick assigns
            // 800 again. With always-secondary, every assignment is 400.
            _timer.Interval = _alwaysUseSecondaryActivationInterval ? secondActivationTimeout : firstActivationTimeout;
            _timer.Elapsed += ElapsedHandler;
            _timer.StartTimer();
        }

        public void UnregisterActivation()
        {
            if (_action == null)
            {
                return;
            }

            _timer.StopTimer();
            _timer.Elapsed -= ElapsedHandler;
            _action = null;
        }

        private void OnKeyboardFirstActivationTimeoutChanged(object sender, SettingsChangedEventArgs<int> e)
        {
            firstActivationTimeout = TimeSpan.FromMilliseconds(e.NewValue);
        }

        private void OnKeyboardSecondActivationTimeoutChanged(object sender, SettingsChangedEventArgs<int> e)
        {
            secondActivationTimeout = TimeSpan.FromMilliseconds(e.NewValue);
        }

        /// <summary>
        /// In non-repeat mode the first tick sets the flag, so every later tick returns until the
        /// next registration resets it.
        /// </summary>
        private void ElapsedHandler(object sender, TimerTickEventArgs e)
        {
            if (_isRepeatedActivate)
            {
                return;
            }

            if (!_repeat)
            {
                _isRepeatedActivate = true;
            }

            _timer.Interval = _shouldSetSecondaryActivationInterval ? secondActivationTimeout : firstActivationTimeout;
            if (!_alwaysUseSecondaryActivationInterval)
            {
                _shouldSetSecondaryActivationInterval = false;
            }

            // && binds tighter than ||, so a missing provider always activates. Otherwise the last
            // coordinate must exist and carry a timestamp no older than the previous activation,
            // which starts at DateTime.MinValue and therefore passes on the first tick.
            if (_coordinateProvider == null || _coordinateProvider.LastCoordinate != null && _coordinateProvider.LastCoordinate.Timestamp.CompareTo(_previousActivationTimestamp) >= 0)
            {
                _previousActivationTimestamp = DateTime.UtcNow;
                _action();
            }
        }
    }
}
