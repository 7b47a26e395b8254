/*
 * Turns presses and releases of F14 and F13, caught by a low-level keyboard hook, into ButtonDown
 * and ButtonUp events for switch 0 and switch 1, and passes each event to every registered
 * handler. The four key handlers are attached to the hook when the first handler is added. They
 * are detached when the last one is removed or the object is disposed. While Enabled is false, key
 * events are dropped.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.InputMethods.GameController.Switch
{
    public class ISeriesSwitchInput : DisposableBase, Triggers.ISwitchInput
    {
        private readonly ILowLevelKeyboardHook _keyboardHook;
        /// <summary>
        /// Handlers that receive the switch events. The list's count decides when the key hooks are
        /// attached and detached, and a handler added twice is called twice per key event.
        /// </summary>
        private readonly List<EventHandler<InputDeviceEventArgs>> _registeredHandlers;
        private readonly InputDeviceInfo _deviceInfo;
        /// <summary>
        /// True while the four key handlers are on the hook, so that each registration is undone at
        /// most once.
        /// </summary>
        private bool _registred;

        public ISeriesSwitchInput(ILowLevelKeyboardHook keyboardHook)
        {
            _keyboardHook = keyboardHook;
            _registeredHandlers = new List<EventHandler<InputDeviceEventArgs>>();
            _deviceInfo = new InputDeviceInfo("ISeriesSwitches");
        }

        /// <summary>
        /// Defaults to false, so nothing is forwarded until a caller sets it.
        /// </summary>
        public bool Enabled { get; set; }

        public void AddEventHandler(EventHandler<InputDeviceEventArgs> handler)
        {
            _registeredHandlers.Add(handler);

            // Only the first handler attaches the key hooks. A second Add leaves Count at 2 and
            // attaches nothing.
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

            // This also runs when the list was already empty. UnregisterKeyEventHandlers then does
            // nothing, because _registred is false.
            if (_registeredHandlers.Count == 0)
            {
                UnregisterKeyEventHandlers();
            }
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                // Only the key hooks are released here. The handler list stays as it is.
                UnregisterKeyEventHandlers();
            }
        }

        private void SwitchTwoDownEventHandler(object sender, LowLevelKeyboardEventArgs e)
        {
            if (!Enabled)
            {
                return;
            }

            foreach (EventHandler<InputDeviceEventArgs> eventHandler in _registeredHandlers)
            {
                // F13 down is reported as ButtonDown of button index 1.
                eventHandler(this, new InputDeviceEventArgs(_deviceInfo, InputDeviceEvent.ButtonDown, 1));
            }
        }

        private void SwitchTwoUpEventHandler(object sender, LowLevelKeyboardEventArgs e)
        {
            if (!Enabled)
            {
                return;
            }

            foreach (EventHandler<InputDeviceEventArgs> eventHandler in _registeredHandlers)
            {
                eventHandler(this, new InputDeviceEventArgs(_deviceInfo, InputDeviceEvent.ButtonUp, 1));
            }
        }

        private void SwitchOneDownEventHandler(object sender, LowLevelKeyboardEventArgs e)
        {
            if (!Enabled)
            {
                return;
            }

            foreach (EventHandler<InputDeviceEventArgs> eventHandler in _registeredHandlers)
            {
                eventHandler(this, new InputDeviceEventArgs(_deviceInfo, InputDeviceEvent.ButtonDown, 0));
            }
        }

        private void SwitchOneUpEventHandler(object sender, LowLevelKeyboardEventArgs e)
        {
            if (!Enabled)
            {
                return;
            }

            foreach (EventHandler<InputDeviceEventArgs> eventHandler in _registeredHandlers)
            {
                // F14 up is reported as ButtonUp of button index 0.
                eventHandler(this, new InputDeviceEventArgs(_deviceInfo, InputDeviceEvent.ButtonUp, 0));
            }
        }

        private void RegisterKeyEventHandlers()
        {
            // F14 drives button index 0 and F13 drives button index 1, each with separate down and
            // up handlers.
            _keyboardHook.RegisterKeyEventHandler(Key.F14, KeyMessage.KeyUp, true, SwitchOneUpEventHandler);
            _keyboardHook.RegisterKeyEventHandler(Key.F14, KeyMessage.KeyDown, true, SwitchOneDownEventHandler);
            _keyboardHook.RegisterKeyEventHandler(Key.F13, KeyMessage.KeyUp, true, SwitchTwoUpEventHandler);
            _keyboardHook.RegisterKeyEventHandler(Key.F13, KeyMessage.KeyDown, true, SwitchTwoDownEventHandler);

            _registred = true;
        }

        private void UnregisterKeyEventHandlers()
        {
            // The guard keeps repeated calls, from Dispose and from RemoveEventHandler, from
            // unregistering twice.
            if (_registred)
            {
                _keyboardHook.UnregisterKeyEventHandler(Key.F14, KeyMessage.KeyUp, SwitchOneUpEventHandler);
                _keyboardHook.UnregisterKeyEventHandler(Key.F14, KeyMessage.KeyDown, SwitchOneDownEventHandler);
                _keyboardHook.UnregisterKeyEventHandler(Key.F13, KeyMessage.KeyUp, SwitchTwoUpEventHandler);
                _keyboardHook.UnregisterKeyEventHandler(Key.F13, KeyMessage.KeyDown, SwitchTwoDownEventHandler);

                _registred = false;
            }
        }
    }
}
