/*
 * Defines a USB device's attached or detached status, and a monitor that raises an event when a
 * watched device's status changes and can report its current status.
 */
using System;
using ZalreRia.SharedComponents.IO.Usb;

namespace Tobii.GazeSelection.InputMethods.GameController.Usb
{
    public enum UsbDeviceStatus
    {
        Detached,
        Attached
    }

    public interface IUsbDeviceMonitor
    {
        event EventHandler<UsbDeviceStatusChangedEventArgs> DeviceStatusChanged;

        bool IsEnabled { get; set; }

        bool MonitorHid { get; set; }

        UsbDeviceStatus GetDeviceStatus(UsbDeviceInfo deviceInfo);

        void AddMonitoringOfDevice(UsbDeviceInfo deviceInfo);

        void RemoveMonitoringOfDevice(UsbDeviceInfo deviceInfo);
    }
}
