namespace Tobii.QuavaRia.PlatformServices.Input
{
    /// <summary>
    /// Creates the input device that reads a described device.
    /// </summary>
    public interface IInputDeviceFactory
    {
        /// <summary>
        /// Creates the device for the given device information; null when the type is not supported.
        /// </summary>
        InputDevice CreateDevice(InputDeviceInfo deviceInfo);
    }
}
