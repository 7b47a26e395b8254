/*
 * Raises Triggered with Nil when the low-level keyboard hook reports the configured message for
 * one key. The shorter constructors default to swallowing the key and to KeyDown. The handler is
 * registered at construction and unregistered on dispose with the same key and message. Injected
 * input is ignored, and so is any event while region feedback is shown or the taskbar restore icon
 * has focus.
 */
using System;
using System.Windows.Input;
using Tobii.GazeSelection.Common.Feedback;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    public class LowLevelKeyboardKeyTrigger : DisposableBase, ITrigger
    {
        private readonly Key _triggerKey;
        private readonly ILowLevelHooksWrapper _lowLevelHooksWrapper;
        private readonly KeyMessage _keyEvent;
        private readonly IActivationFeedbackProvider _activationFeedbackProvider;

        public LowLevelKeyboardKeyTrigger(ILowLevelHooksWrapper lowLevelHooksWrapper, Key key, IActivationFeedbackProvider activationFeedbackProvider)
            : this(lowLevelHooksWrapper, key, true, activationFeedbackProvider)
        {
        }

        public LowLevelKeyboardKeyTrigger(ILowLevelHooksWrapper lowLevelHooksWrapper, Key key, bool swallowKey, IActivationFeedbackProvider activationFeedbackProvider)
            : this(lowLevelHooksWrapper, key, swallowKey, KeyMessage.KeyDown, activationFeedbackProvider)
        {
        }

        public LowLevelKeyboardKeyTrigger(ILowLevelHooksWrapper lowLevelHooksWrapper, Key key, bool swallowKey, KeyMessage keyEvent, IActivationFeedbackProvider activationFeedbackProvider)
        {
            _triggerKey = key;
            _keyEvent = keyEvent;
            _activationFeedbackProvider = activationFeedbackProvider;
            _lowLevelHooksWrapper = lowLevelHooksWrapper;

            // The wrapper takes the inverse of swallowKey.
            _lowLevelHooksWrapper.RegisterKeyEventHandler(key, _keyEvent, !swallowKey, KeyEventHandler);
        }

        public event EventHandler<TriggeredEventArgs> Triggered;
        /// <summary>
        /// Unregistering needs the same key, message and handler that were registered.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
                _lowLevelHooksWrapper.UnregisterKeyEventHandler(_triggerKey, _keyEvent, KeyEventHandler);
        }

        /// <summary>
        /// The checks run in order and any one of them drops the event; no state changes, so the
        /// next event is judged afresh.
        /// </summary>
        private void KeyEventHandler(object sender, LowLevelKeyboardEventArgs e)
        {
            if (e.Injected)
                return;

            if (_activationFeedbackProvider.IsRegionInteractionFeedbackShown)
                return;

            if (_activationFeedbackProvider.IsTaskbarRestoreIconFocused)
                return;

            FireTriggered(new TriggeredEventArgs(new Nil()));
        }

        private void FireTriggered(TriggeredEventArgs args)
        {
            var handler = Triggered;
            if (handler == null)
                return;

            handler(this, args);
        }
    }
}
