using System;
using System.Windows.Forms;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.PlatformServices.Input;

namespace Tobii.QuavaRia.Server.Input
{
    // Keyboard based input.
    public sealed class KeyboardInput : InputMethod, IKeyboardDevice
    {
        /// <summary>
        /// A separate copy of the manager, since the base class keeps its own private.
        /// </summary>
        readonly IInputManager _inputManager;

        public KeyboardInput(IInputManager inputManager, IErrorReportingService errorReportingService)
            : base(inputManager, errorReportingService)
        {
            _inputManager = inputManager;
            LoadDevices(InputDeviceType.Keyboard);
        }

        public DateTime LastActivityTime
        {
            get
            {
                // Only the first cached keyboard is checked; with several keyboards, activity on
                // the others is not seen.
                var devices = _inputManager.GetCachedDeviceInformation(InputDeviceType.Keyboard);
                if (devices.Length > 0)
                {
                    var device = _inputManager.GetDevice(devices[0]);

                    return device.LastActivityTime;
                }
                // MinValue means no keyboard is known, not that the keyboard was never used.
                return DateTime.MinValue;
            }
        }

        public DateTime LastSignificantActivityTime
        {
            get
            {
                var devices = _inputManager.GetCachedDeviceInformation(InputDeviceType.Keyboard);
                if (devices.Length > 0)
                {
                    var device = _inputManager.GetDevice(devices[0]);

                    return device.LastSignificantActivityTime;
                }
                return DateTime.MinValue;
            }
        }


        // Add a button click handler.
        //
        // Parameters:
        //   key:
        //     The key of the global click.
        //
        // Parameters:
        //   handler:
        //     The handler of the click.
        public void AddClickHandler(Keys key, EventHandler<InputDeviceEventArgs> handler)
        {
            // Modifiers 0 means the key only matches a press with no modifiers held.
            base.AddClickHandler((int)key, 0, false, handler);
        }


        // Add a button click handler.
        //
        // Parameters:
        //   key:
        //     The key of the click.
        //
        // Parameters:
        //   modifiers:
        //     The modifiers for the click.
        //
        // Parameters:
        //   handler:
        //     The handler of the global click.
        public void AddClickHandler(Keys key, Keys modifiers, EventHandler<InputDeviceEventArgs> handler)
        {
            base.AddClickHandler((int)key, (int)modifiers, false, handler);
        }


        // Add a button click handler.
        //
        // Parameters:
        //   key:
        //     The key of the global click.
        //
        // Parameters:
        //   modifiers:
        //     The modifiers for the click.
        //
        // Parameters:
        //   tryConsumeClick:
        //     Buttons decorated as mockable can pass clicks on to system the API when raw mouse buttons are decorated as mocked as well 
        //     and clicks passing through can not be parsed as buttons clicks i.e DWELL_CLICK x,y
        //
        //     Arguments can be escaped by "\" but example -> DWELL_CLICK 2,2 = button1 and button2
        //
        // Parameters:
        //   handler:
        //     The handler of the global click.
        public void AddClickHandler(Keys key, Keys modifiers, bool tryConsumeKey, EventHandler<InputDeviceEventArgs> handler)
        {
            base.AddClickHandler((int)key, (int)modifiers, tryConsumeKey, handler);
        }


        // Add a button click handler.
        //
        // Parameters:
        //   key:
        //     The key of the global click.
        //
        // Parameters:
        //   handler:
        //     The handler of the global click.
        public void AddClickHandler(Keys key, bool tryConsumeKey, EventHandler<InputDeviceEventArgs> handler)
        {
            base.AddClickHandler((int)key, 0, tryConsumeKey, handler);
        }



        // Removes a button click handler.
        //
        // Parameters:
        //   key:
        //     The key of the click.
        //
        // Parameters:
        //   handler:
        //     The event handler to remove.
        public void RemoveClickHandler(Keys key, EventHandler<InputDeviceEventArgs> handler)
        {
            base.RemoveClickHandler((int)key, 0, handler);
        }


        // Removes a button click handler.
        //
        // Parameters:
        //   key:
        //     The key of the click.
        //
        // Parameters:
        //   modifiers:
        //     The modifiers of the click.
        //
        // Parameters:
        //   handler:
        //     The event handler to remove.
        public void RemoveClickHandler(Keys key, int modifiers, EventHandler<InputDeviceEventArgs> handler)
        {
            // The modifiers parameter is already an int here, so the cast changes nothing; the add
            // overloads take Keys instead.
            base.RemoveClickHandler((int)key, (int)modifiers, handler);
        }
    }
}
