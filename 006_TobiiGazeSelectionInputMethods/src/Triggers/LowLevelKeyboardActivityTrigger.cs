/*
 * Raises Triggered for every keyboard event reported by the low-level hooks whose key isn't
 * excluded. The importing constructor excludes the three configured switch keys, so pressing a
 * switch key doesn't count as keyboard activity. The handler is registered in the constructor and
 * unregistered on Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    [Export(typeof(ITrigger))]
    [ExportMetadata("Id", "LowLevelKeyboardActivityTrigger")]
    public class LowLevelKeyboardActivityTrigger : DisposableBase, ITrigger
    {
        private readonly ILowLevelHooksWrapper _lowLevelHooksWrapper;
        /// <summary>
        /// Searched with a linear Contains on each event; if two imports map to the same key, the
        /// duplicate has no effect.
        /// </summary>
        private readonly IEnumerable<Key> _excludedKeys;

        [ImportingConstructor]
        public LowLevelKeyboardActivityTrigger(
            ILowLevelHooksWrapper lowLevelHooksWrapper,
            [Import("KeyboardSwitchKey")] Key keyboardSwitchKey,
            [Import("KeyboardSwitchKeyEyeMobilePlusAndISeriesOne")] Key keyboardSwitchKeyOne,
            [Import("KeyboardSwitchKeyEyeMobilePlusAndISeriesTwo")] Key keyboardSwitchKeyTwo)
            : this(lowLevelHooksWrapper, new[] { keyboardSwitchKey, keyboardSwitchKeyOne, keyboardSwitchKeyTwo })
        { }

        public LowLevelKeyboardActivityTrigger(ILowLevelHooksWrapper lowLevelHooksWrapper, IEnumerable<Key> excludedKeys)
        {
            _lowLevelHooksWrapper = lowLevelHooksWrapper;
            _excludedKeys = excludedKeys;
            // Registered for the object's whole life, so events arrive even without Triggered
            // handlers, and FireTriggered then does nothing.
            _lowLevelHooksWrapper.RegisterKeyboardActivityEventHandler(KeyEventHandler);
        }

        public event EventHandler<TriggeredEventArgs> Triggered;

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _lowLevelHooksWrapper.UnregisterKeyboardActivityEventHandler(KeyEventHandler);
            }
        }

        private void KeyEventHandler(object sender, LowLevelKeyboardEventArgs e)
        {
            if (!_excludedKeys.Contains(e.Key))
            {
                // The event args carry a Nil rather than a point.
                FireTriggered(new TriggeredEventArgs(new Nil()));
            }
        }

        private void FireTriggered(TriggeredEventArgs args)
        {
            Triggered?.Invoke(this, args);
        }
    }
}
