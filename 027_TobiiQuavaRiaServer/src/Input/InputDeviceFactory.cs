/*
 * Builds the concrete input device object for a device description, choosing a keyboard, mouse,
 * keyboard switch emulator or game controller from its type and name. The optional platform info
 * affects only Android: there the keys F14 and F13 are mapped to the emulator's Connected and
 * Active switch states, and the same two keys are passed to AddKeyboardActivityMonitorException on
 * every keyboard. Without platform info, or on any other platform, the emulator gets an empty
 * mapping.
 */
using System.Windows.Forms;
using Tobii.QuavaRia.PlatformServices.Input;
using Tobii.QuavaRia.Common.Platform;

namespace Tobii.QuavaRia.Server.Input
{
    /// <summary>
    /// InputDeviceFactory class.
    /// </summary>
    public class InputDeviceFactory : IInputDeviceFactory
    {
        /// <summary>
        /// Null when the parameterless constructor is used, which makes every Android check below
        /// false.
        /// </summary>
        private readonly PlatformInfo _platformInfo;

        /// <summary>
        ///Crates a input device factory.
        /// </summary>
        public InputDeviceFactory()
        {
        }

        /// <summary>
        /// Creates a input device factory.
        /// </summary>
        /// <param name="platformInfo">Platform information.</param>
        public InputDeviceFactory(PlatformInfo platformInfo)
            : this()
        {
            _platformInfo = platformInfo;
        }

        /// <summary>
        /// Create a InputDevice with the passed in input device information. 
        /// </summary>
        /// <param name="deviceInfo"></param>
        /// <returns>InputDevice object</returns>
        public InputDevice CreateDevice(InputDeviceInfo deviceInfo)
        {
            // Stays null for any device type not matched below, so callers can get null back.
            InputDevice input = null;
            switch (deviceInfo.DeviceType)
            {
                case InputDeviceType.Keyboard:
                    KeyboardDevice keyboard = new KeyboardDevice(deviceInfo);

                    if (_platformInfo != null && _platformInfo.PlatformType == PlatformType.Android)
                    {
                        keyboard.AddKeyboardActivityMonitorException(Keys.F14);
                        keyboard.AddKeyboardActivityMonitorException(Keys.F13);
                    }

                    input = keyboard;
                    break;
                case InputDeviceType.Mouse:
                    input = new MouseDevice(deviceInfo);
                    break;
                case InputDeviceType.Switch:
                    // An exact, case-sensitive name match; any other switch device is created as a
                    // game controller.
                    if (deviceInfo.DeviceName == "KeyboardSwitchEmulator")
                    {
                        if (_platformInfo != null && _platformInfo.PlatformType == PlatformType.Android)
                        {
                            input = new KeyboardSwitchEmulatorDevice(deviceInfo, new KeyboardSwitchEmulatorMapping[] { new KeyboardSwitchEmulatorMapping(Keys.F14, SwitchState.Connected), new KeyboardSwitchEmulatorMapping(Keys.F13, SwitchState.Active) });
                        }
                        else
                        {
                            input = new KeyboardSwitchEmulatorDevice(deviceInfo, new KeyboardSwitchEmulatorMapping[] { });
                        }
                    }
                    else
                    {
                        input = new GameControllerDevice(deviceInfo);
                    }
                    break;
            }

            return input;
        }
    }
}
