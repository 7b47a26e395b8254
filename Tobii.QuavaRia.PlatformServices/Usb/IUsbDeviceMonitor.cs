using System;
using ZalreRia.SharedComponents.IO.Usb;

namespace Tobii.QuavaRia.PlatformServices.Usb
{
    /// <summary>
    /// Watches USB devices arrive and be removed.
    /// </summary>
    public interface IUsbDeviceMonitor
    {
        event EventHandler<UsbDeviceStatusChangedEventArgs> DeviceStatusChanged;

        /// <summary>
        /// Gets or sets a value indicating whether changes are watched and reported.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether HID devices that are not monitored are reported too.
        /// </summary>
        bool MonitorHid { get; set; }

        UsbDeviceStatus GetDeviceStatus(UsbDeviceInfo deviceInfo);

        void AddMonitoringOfDevice(UsbDeviceInfo deviceInfo);
    }
}
