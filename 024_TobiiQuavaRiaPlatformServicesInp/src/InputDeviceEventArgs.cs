using System;

namespace Tobii.QuavaRia.PlatformServices.Input
{
    /// <summary>
    /// Provide common event data for various events
    /// </summary>
    public sealed class InputDeviceEventArgs : EventArgs
    {
        /// <summary>
        /// Instantiates a new instance of the <see cref="InputDeviceEventArgs"/> class.
        /// </summary>
        /// <param name="deviceInfo">The device info of the device sending the event.</param>
        /// <param name="trigger">Contains the type of event that triggered the input.</param>
        /// <param name="button">Contains the key code for the key or button pressed/released on the device.</param>
        /// <param name="modifiers">Contains the modifiers that were active when the key was released.</param>
        /// <param name="x">Contains the x-coordinate, relative to the virtual screen, on which the event occurred.</param>
        /// <param name="y">Contains the y-coordinate, relative to the virtual screen, on which the event occurred</param>
        public InputDeviceEventArgs(InputDeviceInfo deviceInfo, InputDeviceEvent trigger, int button, int modifiers, int x, int y)
        {
            this.DeviceInfo = deviceInfo;
            this.Trigger = trigger;
            this.ButtonValue = button;
            this.Modifiers = modifiers;
            this.X = x;
            this.Y = y;
        }

        /// <summary>
        /// gets the device info of the device sending the event
        /// </summary>
        public InputDeviceInfo DeviceInfo { get; private set; }

        /// <summary>
        /// gets what type of event
        /// </summary>
        public InputDeviceEvent Trigger { get; private set; }

        /// <summary>
        /// Gets the key code of the button or key that was pressed
        /// </summary>
        public int ButtonValue { get; private set; }

        /// <summary>
        /// gets what modifiers, if any, were set for the triggered event
        /// </summary>
        public int Modifiers { get; set; }

        /// <summary>
        /// gets the X position at the time of event
        /// </summary>
        public int X { get; private set; }

        /// <summary>
        /// gets the Y position at the time of event
        /// </summary>
        public int Y { get; private set; }
    }
}
