namespace ZalreRia.SharedComponents.IO.Usb
{
    /// <summary>
    /// The kind of USB device a notification is about.
    /// </summary>
    public enum UsbDeviceType
    {
        Unknown,
        HumanInterfaceDevice
    }
}
