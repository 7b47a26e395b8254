namespace Tobii.QuavaRia.PlatformServices.Usb
{
    /// <summary>
    /// The state of a USB device.
    /// </summary>
    public enum UsbDeviceStatus
    {
        /// <summary>
        /// The device is not present.
        /// </summary>
        Detached,

        /// <summary>
        /// The device is present.
        /// </summary>
        Attached,

        /// <summary>
        /// The device is present and its driver runs without a problem code.
        /// </summary>
        Enabled
    }
}
