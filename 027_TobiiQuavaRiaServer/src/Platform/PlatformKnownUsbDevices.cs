using ZalreRia.SharedComponents.IO.Usb;

namespace Tobii.QuavaRia.Server.Platform
{
    /// <summary>
    /// The USB devices the server watches for: the eye trackers' own USB devices (known by name
    /// only, their ids unknown) and the switch interfaces of the shared known devices.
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
        public static readonly UsbDeviceInfo JoyCableA6700 = KnownUsbDevices.JoyCableA6700;
        public static readonly UsbDeviceInfo JoyCable2 = KnownUsbDevices.JoyCable2;
        public static readonly UsbDeviceInfo CxControllerRev1 = KnownUsbDevices.CXControllerRev1;
        public static readonly UsbDeviceInfo CxControllerRev2 = KnownUsbDevices.CXControllerRev2;
    }
}
