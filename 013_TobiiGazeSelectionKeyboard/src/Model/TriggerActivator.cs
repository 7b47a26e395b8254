/*
 * Adapts an external trigger into an activation source: after registration each Triggered event
 * runs the action, or only the first one when repeat is false. The always-secondary flag is
 * accepted for the shared interface but has no effect here.
 */
using System;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Keyboard.Model
{
    public class TriggerActivator : IActivationController
    {
        private readonly ITrigger _trigger;
        private Action _action;
        private bool _repeat;
        private bool _isRepeatedTrigger;

        public TriggerActivator(ITrigger trigger)
        {
            if (trigger == null)
            {
                throw new ArgumentNullException("trigger");
            }

            _trigger = trigger;
        }

        public void RegisterForActivation(Action action, bool repeat, bool alwaysUseSecondaryActivationInterval)
        {
            // Register and unregister must alternate. A second registration throws instead of
            // replacing the action.
            if (_action != null)
            {
                throw new InvalidOperationException("Action already registered, can't register new action until UnregisterActivation has been called.");
            }

            _action = action;
            _repeat = repeat;
            _isRepeatedTrigger = false;
            _trigger.Triggered += TriggeredHandler;
        }

        public void UnregisterActivation()
        {
            if (_action == null)
            {
                return;
            }

            _trigger.Triggered -= TriggeredHandler;
            _action = null;
        }

        /// <summary>
        /// The handler stays attached after a non-repeat activation, so later triggers only return
        /// early until unregistration.
        /// </summary>
        private void TriggeredHandler(object sender, TriggeredEventArgs e)
        {
            if (_isRepeatedTrigger)
            {
                return;
            }

            if (!_repeat)
            {
                _isRepeatedTrigger = true;
            }

            _action();
        }
    }
}
