namespace ZalreRia.SharedComponents.IO.Usb
{
    /// <summary>
    /// The switch devices and switch cables the input methods know by name. Their vendor and
    /// physical ids are not recorded here, so they are null and such a device is only recognised
    /// by its name.
    /// </summary>
    public static class KnownUsbDevices
    {
        public static readonly UsbDeviceInfo JoyCableA6700 = new UsbDeviceInfo("JoyCable A6700", null, null, UsbDeviceType.HumanInterfaceDevice);

        public static readonly UsbDeviceInfo JoyCable2 = new UsbDeviceInfo("JoyCable 2", null, null, UsbDeviceType.HumanInterfaceDevice);

        public static readonly UsbDeviceInfo CXControllerRev1 = new UsbDeviceInfo("CX Controller Rev 1", null, null, UsbDeviceType.HumanInterfaceDevice);

        public static readonly UsbDeviceInfo CXControllerRev2 = new UsbDeviceInfo("CX Controller Rev 2", null, null, UsbDeviceType.HumanInterfaceDevice);

        public static readonly UsbDeviceInfo PCEyePlusSwitch = new UsbDeviceInfo("PCEye Plus Switch", null, null, UsbDeviceType.HumanInterfaceDevice);

        public static readonly UsbDeviceInfo EyeMobilePlusSwitch = new UsbDeviceInfo("EyeMobile Plus Switch", null, null, UsbDeviceType.HumanInterfaceDevice);
    }
}
