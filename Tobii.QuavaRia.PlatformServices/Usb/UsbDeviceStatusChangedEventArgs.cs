using System;
using ZalreRia.SharedComponents.IO.Usb;

namespace Tobii.QuavaRia.PlatformServices.Usb
{
    /// <summary>
    /// A USB device arrived or was removed.
    /// </summary>
    public sealed class UsbDeviceStatusChangedEventArgs : EventArgs
    {
        public UsbDeviceStatusChangedEventArgs(UsbDeviceInfo device, UsbDeviceStatus status)
        {
            Device = device;
            Status = status;
        }

        public UsbDeviceInfo Device { get; private set; }

        public UsbDeviceStatus Status { get; private set; }
    }
}
