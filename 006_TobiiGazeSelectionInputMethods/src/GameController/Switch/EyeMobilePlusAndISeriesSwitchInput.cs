/*
 * Turns low-level keyboard hook events for two configured keys into switch events: key one maps to
 * Button1 and key two to Button2, each as ButtonDown on key down and ButtonUp on key up. The four
 * hook handlers are registered with the hooks wrapper when the first handler is added. They are
 * unregistered when the last handler is removed or on dispose, and a flag keeps the unregistering
 * from running twice. Every registered handler receives each event, and nothing is forwarded while
 * Enabled is false, which is its default.
 */
using System;
using System.Collections.Generic;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.InputMethods.Triggers;
using ZalreRia.SharedComponents.Utilities;
using Key = System.Windows.Input.Key;

namespace Tobii.GazeSelection.InputMethods.GameController.Switch
{
    /// <summary>
    /// Handles events from the low level hooks that is fired from key presses from the EyeMobilePlus and the i-Series
    /// ActiveTwo and i-Series Daylight and raises input events to registered handlers
    /// </summary>
    public class EyeMobilePlusAndISeriesSwitchInput : DisposableBase, ISwitchInput
    {
        private readonly ILowLevelHooksWrapper _lowLevelHooksWrapper;
        
        private readonly Key _keyboardSwitchKeyOne;
        
        private readonly Key _keyboardSwitchKeyTwo;

        /// <summary>
        /// A list, not a set: adding the same handler twice makes it run twice per key event, and
        /// it must then be removed twice.
        /// </summary>
        private readonly List<EventHandler<InputDeviceEventArgs>> _registeredHandlers;

        private readonly InputDeviceInfo _deviceInfo;

        /// <summary>
        /// True only between RegisterKeyEventHandlers and UnregisterKeyEventHandlers, so Dispose
        /// after the last handler was removed makes no second round of unregister calls.
        /// </summary>
        private bool _registred;

        public EyeMobilePlusAndISeriesSwitchInput(ILowLevelHooksWrapper lowLevelHooksWrapper, Key keyboardSwitchKeyOne, Key keyboardSwitchKeyTwo)
        {
            _lowLevelHooksWrapper = lowLevelHooksWrapper;
            _keyboardSwitchKeyOne = keyboardSwitchKeyOne;
            _keyboardSwitchKeyTwo = keyboardSwitchKeyTwo;

            _registeredHandlers = new List<EventHandler<InputDeviceEventArgs>>();
            _deviceInfo = new InputDeviceInfo("EyeMobilePlusAndISeriesSwitches");
        }

        /// <summary>
        /// Plain auto-property, so it starts false; the four key handlers return at once until a
        /// caller sets it to true.
        /// </summary>
        public bool Enabled { get; set; }

        public void AddEventHandler(EventHandler<InputDeviceEventArgs> handler)
        {
            _registeredHandlers.Add(handler);

            // Only the add that takes the count from zero to one registers hooks; after all
            // handlers are removed, the next add registers them again.
            if (_registeredHandlers.Count == 1)
            {
                RegisterKeyEventHandlers();
            }
        }

        public void RemoveEventHandler(EventHandler<InputDeviceEventArgs> handler)
        {
            if (_registeredHandlers.Contains(handler))
            {
                _registeredHandlers.Remove(handler);
            }
            
            // Runs even when the handler was not in the list, so removing from an empty list still
            // reaches UnregisterKeyEventHandlers, where the flag makes it a no-op.
            if (_registeredHandlers.Count == 0)
            {
                UnregisterKeyEventHandlers();
            }
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                UnregisterKeyEventHandlers();
            }
        }

        private void SwitchTwoDownEventHandler(object sender, LowLevelKeyboardEventArgs e)
        {
            if (!Enabled)
            {
                return;
            }
            
            foreach (var registeredHandler in _registeredHandlers)
            {
                // With the enum's default numbering Button2 casts to 1, so key two down reaches
                // every handler as ButtonDown with value 1; a fresh args object is built for each
                // handler.
                registeredHandler(this, new InputDeviceEventArgs(_deviceInfo, InputDeviceEvent.ButtonDown, (int)SwitchButton.Button2));
            }
        }

        private void SwitchTwoUpEventHandler(object sender, LowLevelKeyboardEventArgs e)
        {
            if (!Enabled)
            {
                return;
            }
            
            foreach (var registeredHandler in _registeredHandlers)
            {
                registeredHandler(this, new InputDeviceEventArgs(_deviceInfo, InputDeviceEvent.ButtonUp, (int)SwitchButton.Button2));
            }
        }

        private void SwitchOneDownEventHandler(object sender, LowLevelKeyboardEventArgs e)
        {
            if (!Enabled)
            {
                return;
            }
            
            foreach (var registeredHandler in _registeredHandlers)
            {
                // Button1 casts to 0, so key one down yields ButtonDown with value 0.
                registeredHandler(this, new InputDeviceEventArgs(_deviceInfo, InputDeviceEvent.ButtonDown, (int)SwitchButton.Button1));
            }
        }

        private void SwitchOneUpEventHandler(object sender, LowLevelKeyboardEventArgs e)
        {
            if (!Enabled)
            {
                return;
            }
            
            foreach (var registeredHandler in _registeredHandlers)
            {
                registeredHandler(this, new InputDeviceEventArgs(_deviceInfo, InputDeviceEvent.ButtonUp, (int)SwitchButton.Button1));
            }
        }

        private void RegisterKeyEventHandlers()
        {
            // Each key gets a KeyUp and a KeyDown registration; the same key, message and handler
            // triples are passed back when unregistering.
            _lowLevelHooksWrapper.RegisterKeyEventHandler(
                _keyboardSwitchKeyOne, 
                KeyMessage.KeyUp, 
                true, 
                SwitchOneUpEventHandler);
            
            _lowLevelHooksWrapper.RegisterKeyEventHandler(
                _keyboardSwitchKeyOne, 
                KeyMessage.KeyDown, 
                true, 
                SwitchOneDownEventHandler);

            _lowLevelHooksWrapper.RegisterKeyEventHandler(
                _keyboardSwitchKeyTwo, 
                KeyMessage.KeyUp, 
                true, 
                SwitchTwoUpEventHandler);
            
            _lowLevelHooksWrapper.RegisterKeyEventHandler(
                _keyboardSwitchKeyTwo, 
                KeyMessage.KeyDown, 
                true, 
                SwitchTwoDownEventHandler);

            _registred = true;
        }

        private void UnregisterKeyEventHandlers()
        {
            if (_registred)
            {
                _lowLevelHooksWrapper.UnregisterKeyEventHandler(_keyboardSwitchKeyOne, 
                    KeyMessage.KeyUp, 
                    SwitchOneUpEventHandler);
            
                _lowLevelHooksWrapper.UnregisterKeyEventHandler(_keyboardSwitchKeyOne, 
                    KeyMessage.KeyDown, 
                    SwitchOneDownEventHandler);

                _lowLevelHooksWrapper.UnregisterKeyEventHandler(_keyboardSwitchKeyTwo, 
                    KeyMessage.KeyUp, 
                    SwitchTwoUpEventHandler);
            
                _lowLevelHooksWrapper.UnregisterKeyEventHandler(_keyboardSwitchKeyTwo, 
                    KeyMessage.KeyDown, 
                    SwitchTwoDownEventHandler);

                _registred = false;
            }
        }
    }
}
