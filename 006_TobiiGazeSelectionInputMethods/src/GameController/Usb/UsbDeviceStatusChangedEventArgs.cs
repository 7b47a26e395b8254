using System;
using ZalreRia.SharedComponents.IO.Usb;

namespace Tobii.GazeSelection.InputMethods.GameController.Usb
{
    /// <summary>
    /// A USB device that was attached or detached.
    /// </summary>
    public class UsbDeviceStatusChangedEventArgs : EventArgs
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
