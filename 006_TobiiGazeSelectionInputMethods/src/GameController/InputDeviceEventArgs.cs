using System;

namespace Tobii.GazeSelection.InputMethods.GameController
{
    /// <summary>
    /// Class defining the arguments for an input device event.
    /// </summary>
    public sealed class InputDeviceEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="deviceInfo">Device information.</param>
        /// <param name="trigger">Event trigger information.</param>
        /// <param name="button">Which button was pressed.</param>
        public InputDeviceEventArgs(InputDeviceInfo deviceInfo, InputDeviceEvent trigger, int button)
        {
            // Values are stored as given, without validation. The setters are private, so no
            // handler can change what later handlers see.
            DeviceInfo = deviceInfo;
            Trigger = trigger;
            ButtonValue = button;
        }

        /// <summary>
        /// Gets device information.
        /// </summary>
        public InputDeviceInfo DeviceInfo { get; private set; }

        /// <summary>
        /// Gets event information.
        /// </summary>
        public InputDeviceEvent Trigger { get; private set; }

        /// <summary>
        /// Gets which button was pressed.
        /// </summary>
        public int ButtonValue { get; private set; }
    }
}
