/*
 * Turns a switch release into a state machine trigger. On construction it registers with
 * ISwitchInput and enables it, then raises Triggered with a Nil payload for each ButtonUp, unless
 * the activation feedback provider reports region feedback shown or the taskbar restore icon
 * focused. Disposing unregisters the handler and disables the input.
 */
using System;
using System.ComponentModel.Composition;

using Tobii.GazeSelection.Common.Feedback;

using Tobii.GazeSelection.InputMethods.GameController;

using Tobii.GazeSelection.StateMachine;

using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    [Export(typeof(ITrigger))]
    [ExportMetadata("Id", "SwitchReleaseTrigger")]
    public class SwitchReleaseTrigger : DisposableBase, ITrigger
    {
        private readonly ISwitchInput _switchInputMethod;
        private readonly IActivationFeedbackProvider _activationFeedbackProvider;

        public SwitchReleaseTrigger(ISwitchInput inputMethod, IActivationFeedbackProvider activationFeedbackProvider)
        {
            _switchInputMethod = inputMethod;
            _activationFeedbackProvider = activationFeedbackProvider;

            _switchInputMethod.AddEventHandler(OnSwitchStateChanged);

            // The input is turned on as soon as the trigger exists and turned off again in
            // Dispose.
            _switchInputMethod.Enabled = true;
        }

        public event EventHandler<TriggeredEventArgs> Triggered;
        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _switchInputMethod.RemoveEventHandler(OnSwitchStateChanged);
                _switchInputMethod.Enabled = false;
            }
        }

        protected virtual void OnTriggered(TriggeredEventArgs args)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot cause a NullReferenceException.
            var evnt = Triggered;
            if (evnt != null)
            {
                evnt(this, args);
            }
        }

        private void OnSwitchStateChanged(object sender, InputDeviceEventArgs args)
        {
            // Only ButtonUp reaches OnTriggered; None, ButtonDown and any other trigger value are
            // filtered here.
            if (args.Trigger != InputDeviceEvent.ButtonUp)
            {
                return;
            }

            // Focus on the taskbar restore icon blocks activation as well; a release during either
            // state is dropped, not queued for later.
            if (_activationFeedbackProvider.IsRegionInteractionFeedbackShown || _activationFeedbackProvider.IsTaskbarRestoreIconFocused)
            {
                return;//Do not propagate activations while region feedback is shown
            }

            OnTriggered(new TriggeredEventArgs(new Nil()));
        }
    }
}
