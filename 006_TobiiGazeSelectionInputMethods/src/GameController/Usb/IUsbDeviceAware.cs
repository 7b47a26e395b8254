/*
 * Lets an object be told when a USB device is attached or detached.
 */
using ZalreRia.SharedComponents.IO.Usb;

namespace Tobii.GazeSelection.InputMethods.GameController.Usb
{
    public interface IUsbDeviceAware
    {
        void DeviceStatusChanged(UsbDeviceInfo deviceInfo, UsbDeviceStatus status);
    }
}
