namespace Tobii.QuavaRia.PlatformServices.Usb
{
    /// <summary>
    /// The kind of USB device.
    /// </summary>
    public enum UsbDeviceType
    {
        Unknown,
        HumanInterfaceDevice
    }
}
