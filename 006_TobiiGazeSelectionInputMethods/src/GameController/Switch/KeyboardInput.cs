/*
 * Forwards presses of a single trigger key, taken from low-level keyboard hooks, to one stored
 * handler as ButtonDown and ButtonUp events with button value 0 and a shared device info named
 * Keyboard. The dictionary holds at most one entry, under the trigger key, and whether that entry
 * exists tells whether the hooks are already registered.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.InputMethods.Triggers;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.InputMethods.GameController.Switch
{
    /// <summary>
    /// Handles events from the low level hooks that is fired from key presses and raises input events to registered handlers
    /// </summary>
    public class KeyboardInput : DisposableBase, ISwitchInput
    {
        private readonly ILowLevelHooksWrapper _lowLevelHooksWrapper;

        private readonly Key _triggerKey;

        /// <summary>
        /// Only ever keyed by _triggerKey, so a second handler replaces the first instead of
        /// joining it.
        /// </summary>
        private readonly Dictionary<Key, EventHandler<InputDeviceEventArgs>> _registeredHandlers;

        private readonly InputDeviceInfo _keyboardDeviceInfo;

        public KeyboardInput(ILowLevelHooksWrapper lowLevelHooksWrapper, Key triggerKey)
        {
            _lowLevelHooksWrapper = lowLevelHooksWrapper;
            _triggerKey = triggerKey;
            _registeredHandlers = new Dictionary<Key, EventHandler<InputDeviceEventArgs>>();
            _keyboardDeviceInfo = new InputDeviceInfo("Keyboard");
        }

        public bool Enabled { get; set; }

        /// <summary>
        /// The hooks are registered only when no handler is stored yet; later calls just replace
        /// the stored handler.
        /// </summary>
        public void AddEventHandler(EventHandler<InputDeviceEventArgs> handler)
        {
            bool hooksRegistered = _registeredHandlers.ContainsKey(_triggerKey);
            _registeredHandlers[_triggerKey] = handler;
            if (!hooksRegistered)
            {
                _lowLevelHooksWrapper.RegisterKeyEventHandler(_triggerKey, KeyMessage.KeyUp, false, KeyUpEventHandler);
                _lowLevelHooksWrapper.RegisterKeyEventHandler(_triggerKey, KeyMessage.KeyDown, false, KeyDownEventHandler);
            }
        }

        /// <summary>
        /// The handler argument is not compared: any call drops the stored handler and unregisters
        /// both hooks, so the next AddEventHandler registers them afresh.
        /// </summary>
        public void RemoveEventHandler(EventHandler<InputDeviceEventArgs> handler)
        {
            _registeredHandlers.Remove(_triggerKey);
            _lowLevelHooksWrapper.UnregisterKeyEventHandler(_triggerKey, KeyMessage.KeyUp, KeyUpEventHandler);
            _lowLevelHooksWrapper.UnregisterKeyEventHandler(_triggerKey, KeyMessage.KeyDown, KeyDownEventHandler);
        }

        /// <summary>
        /// Unregisters both hooks whatever disposeManaged is and whether or not AddEventHandler
        /// ever ran.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            _lowLevelHooksWrapper.UnregisterKeyEventHandler(_triggerKey, KeyMessage.KeyUp, KeyUpEventHandler);
            _lowLevelHooksWrapper.UnregisterKeyEventHandler(_triggerKey, KeyMessage.KeyDown, KeyDownEventHandler);
        }

        private void KeyDownEventHandler(object sender, LowLevelKeyboardEventArgs args)
        {
            EventHandler<InputDeviceEventArgs> inputDeviceEventArgs;
            // After RemoveEventHandler this lookup fails, so a hook call that still arrives is
            // dropped instead of reaching a removed handler.
            if (_registeredHandlers.TryGetValue(_triggerKey, out inputDeviceEventArgs))
            {
                inputDeviceEventArgs.Invoke(this, new InputDeviceEventArgs(_keyboardDeviceInfo, InputDeviceEvent.ButtonDown, 0));
            }
        }

        private void KeyUpEventHandler(object sender, LowLevelKeyboardEventArgs args)
        {
            EventHandler<InputDeviceEventArgs> inputDeviceEventArgs;
            if (_registeredHandlers.TryGetValue(_triggerKey, out inputDeviceEventArgs))
            {
                // Up and down differ only in the event kind; both use button value 0 because there
                // is only one key.
                inputDeviceEventArgs.Invoke(this, new InputDeviceEventArgs(_keyboardDeviceInfo, InputDeviceEvent.ButtonUp, 0));
            }
        }
    }
}
