using Tobii.QuavaRia.PlatformServices.Usb;

namespace Tobii.QuavaRia.Server.Platform
{
    /// <summary>
    /// The USB devices the server watches for: the eye trackers' own USB devices and the switch
    /// interfaces. Their vendor and product ids are not in the code base, so they are left
    /// unknown (null) and the devices are known by name only.
    /// </summary>
    public static class PlatformKnownUsbDevices
    {
        public static readonly UsbDeviceInfo TobiiIsPlatform = new UsbDeviceInfo("Tobii IS Platform", null, null, UsbDeviceType.Unknown);
        public static readonly UsbDeviceInfo TobiiIsPlatformRev2 = new UsbDeviceInfo("Tobii IS Platform Rev 2", null, null, UsbDeviceType.Unknown);
        public static readonly UsbDeviceInfo TobiiIsPlatformUsb = new UsbDeviceInfo("Tobii IS Platform USB", null, null, UsbDeviceType.Unknown);
        public static readonly UsbDeviceInfo TobiiIs4 = new UsbDeviceInfo("Tobii IS4", null, null, UsbDeviceType.Unknown);
        public static readonly UsbDeviceInfo TobiiIs4ISeries = new UsbDeviceInfo("Tobii IS4 I-Series", null, null, UsbDeviceType.Unknown);
        public static readonly UsbDeviceInfo TobiiIs4PcEyeMini = new UsbDeviceInfo("Tobii IS4 PCEye Mini", null, null, UsbDeviceType.Unknown);
        public static readonly UsbDeviceInfo TobiiEyeXController = new UsbDeviceInfo("Tobii EyeX Controller", null, null, UsbDeviceType.Unknown);
        public static readonly UsbDeviceInfo TobiiPcEyeExplore = new UsbDeviceInfo("Tobii PCEye Explore", null, null, UsbDeviceType.Unknown);
        public static readonly UsbDeviceInfo JoyCableA6700 = new UsbDeviceInfo("JoyCable A6700", null, null, UsbDeviceType.HumanInterfaceDevice);
        public static readonly UsbDeviceInfo JoyCable2 = new UsbDeviceInfo("JoyCable 2", null, null, UsbDeviceType.HumanInterfaceDevice);
        public static readonly UsbDeviceInfo CxControllerRev1 = new UsbDeviceInfo("CX Controller Rev 1", null, null, UsbDeviceType.HumanInterfaceDevice);
        public static readonly UsbDeviceInfo CxControllerRev2 = new UsbDeviceInfo("CX Controller Rev 2", null, null, UsbDeviceType.HumanInterfaceDevice);
    }
}
