using System;
using System.Windows.Forms;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.PlatformServices.Input;

namespace Tobii.QuavaRia.Server.Input
{
    // Mouse based input.
    public sealed class MouseInput : InputMethod, IMouseInput
    {
        readonly IInputManager _inputManager;

        public MouseInput(IInputManager inputManager, IErrorReportingService errorReportingService)
            : base(inputManager, errorReportingService)
        {
            _inputManager = inputManager;
            LoadDevices(InputDeviceType.Mouse);
        }

        public DateTime LastActivityTime
        {
            get
            {
                // Only the first cached mouse is queried, the same as in KeyboardInput.
                var devices = _inputManager.GetCachedDeviceInformation(InputDeviceType.Mouse);
                if (devices.Length > 0)
                {
                    var device = _inputManager.GetDevice(devices[0]);

                    return device.LastActivityTime;
                }
                return DateTime.MinValue;
            }
        }

        public DateTime LastSignificantActivityTime
        {
            get
            {
                var devices = _inputManager.GetCachedDeviceInformation(InputDeviceType.Mouse);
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
        //   button:
        //     The button of the click.
        //
        // Parameters:
        //   handler:
        //     The handler of the click.
        public void AddClickHandler(MouseButtons button, EventHandler<InputDeviceEventArgs> handler)
        {
            AddClickHandler(button, false, handler);
        }


        // Add a button click handler.
        //
        // Parameters:
        //   button:
        //     The button of the click.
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
        //     The handler of the click.
        public void AddClickHandler(MouseButtons button, bool tryConsumeClick, EventHandler<InputDeviceEventArgs> handler)
        {
            // MouseButtons.None is 0, the key code used for move handlers, so allowing it would
            // register a click handler as a move handler.
            if (button == MouseButtons.None)
                throw new ArgumentException("Must specify button to handle.", "button");

            AddClickHandler((int)button, 0, tryConsumeClick, handler);
        }


        // Removes a button click handler.
        //
        // Parameters:
        //   button:
        //     The button of the click.
        //
        // Parameters:
        //   handler:
        //     The event handler to remove.
        public void RemoveClickHandler(MouseButtons button, EventHandler<InputDeviceEventArgs> handler)
        {
            // None is skipped silently here, unlike in AddClickHandler, so removal never throws
            // and never removes a move handler.
            if (button != MouseButtons.None)
                RemoveClickHandler((int)button, 0, handler);
        }


        // Add a handler that is called on raw mouse input
        //
        // Parameters:
        //   handler:
        //     The handler of the raw mouse input.
        public void AddMoveHandler(EventHandler<InputDeviceEventArgs> handler)
        {
            // Move handlers share the click map under key code 0; OnMove looks them up there.
            base.AddClickHandler(0, 0, false, handler);
        }


        // Removes a raw mouse input handler.
        //
        // Parameters:
        //   handler:
        //     The event handler to remove.
        public void RemoveMoveHandler(EventHandler<InputDeviceEventArgs> handler)
        {
            base.RemoveClickHandler(0, 0, handler);
        }

    }
}
