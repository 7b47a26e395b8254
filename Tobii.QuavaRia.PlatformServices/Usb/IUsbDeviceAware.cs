using ZalreRia.SharedComponents.IO.Usb;

namespace Tobii.QuavaRia.PlatformServices.Usb
{
    /// <summary>
    /// A part told of USB devices arriving and being removed.
    /// </summary>
    public interface IUsbDeviceAware
    {
        void DeviceStatusChanged(UsbDeviceInfo deviceInfo, UsbDeviceStatus status);
    }
}
