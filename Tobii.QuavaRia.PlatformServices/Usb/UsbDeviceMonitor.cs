using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Tobii.QuavaRia.PlatformServices.Win32;
using ZalreRia.SharedComponents.IO.Usb;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.QuavaRia.PlatformServices.Usb
{
    /// <summary>
    /// Watches the WM_DEVICECHANGE messages of a message window for device interfaces that arrive or
    /// are removed. A monitored device is recognised by the VID and PID in the interface name; with
    /// MonitorHid set, other HID devices are reported too. Nothing is reported while IsEnabled is false.
    /// </summary>
    public class UsbDeviceMonitor : IUsbDeviceMonitor, IDisposable
    {
        private const int DbtDeviceArrival = 0x8000;
        private const int DbtDeviceRemoveComplete = 0x8004;
        private const int DbtDevtypDeviceInterface = 5;
        private const int DeviceNotifyAllInterfaceClasses = 4;
        private const int DeviceInterfaceNameOffset = 28;

        private static readonly Guid HidInterfaceClass = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");
        private static readonly Regex VendorIdPattern = new Regex("VID_([0-9A-F]{4})", RegexOptions.IgnoreCase);
        private static readonly Regex ProductIdPattern = new Regex("PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);

        private readonly INativeMessageProvider _messageProvider;
        private readonly Dictionary<UsbDeviceInfo, UsbDeviceStatus> _monitoredDevices = new Dictionary<UsbDeviceInfo, UsbDeviceStatus>();
        private readonly object _syncRoot = new object();
        private IntPtr _notificationHandle = IntPtr.Zero;
        private bool _isEnabled;

        public UsbDeviceMonitor(INativeMessageProvider messageProvider)
        {
            if (messageProvider == null)
            {
                throw new ArgumentNullException("messageProvider");
            }

            _messageProvider = messageProvider;
            _messageProvider.MessageReceived += OnMessageReceived;
        }

        public event EventHandler<UsbDeviceStatusChangedEventArgs> DeviceStatusChanged;

        public bool MonitorHid { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value == _isEnabled)
                {
                    return;
                }

                _isEnabled = value;
                if (value)
                {
                    ReadPresentDevices();
                    RegisterForDeviceNotifications();
                }
                else
                {
                    UnregisterForDeviceNotifications();
                }
            }
        }

        public UsbDeviceStatus GetDeviceStatus(UsbDeviceInfo deviceInfo)
        {
            lock (_syncRoot)
            {
                UsbDeviceStatus status;
                return _monitoredDevices.TryGetValue(deviceInfo, out status) ? status : UsbDeviceStatus.Detached;
            }
        }

        public void AddMonitoringOfDevice(UsbDeviceInfo deviceInfo)
        {
            lock (_syncRoot)
            {
                if (!_monitoredDevices.ContainsKey(deviceInfo))
                {
                    _monitoredDevices.Add(deviceInfo, UsbDeviceStatus.Detached);
                }
            }
        }

        public void Dispose()
        {
            IsEnabled = false;
            _messageProvider.MessageReceived -= OnMessageReceived;
        }

        /// <summary>
        /// Handles a device interface that arrived or was removed, named as Windows names it
        /// (for example \\?\HID#VID_046D&amp;PID_C21D#...).
        /// </summary>
        protected void HandleDeviceInterfaceChange(Guid interfaceClass, string interfaceName, UsbDeviceStatus status)
        {
            if (!_isEnabled || interfaceName == null)
            {
                return;
            }

            string vendorId;
            string productId;
            ParseIds(interfaceName, out vendorId, out productId);

            UsbDeviceInfo device;
            lock (_syncRoot)
            {
                device = _monitoredDevices.Keys.FirstOrDefault(known => known.Matches(vendorId, productId));
                if (device != null)
                {
                    _monitoredDevices[device] = status;
                }
            }

            if (device == null && MonitorHid && interfaceClass == HidInterfaceClass)
            {
                device = new UsbDeviceInfo(interfaceName, vendorId, productId, UsbDeviceType.HumanInterfaceDevice);
            }

            if (device != null)
            {
                var handler = DeviceStatusChanged;
                if (handler != null)
                {
                    handler(this, new UsbDeviceStatusChangedEventArgs(device, status));
                }
            }
        }

        private static void ParseIds(string name, out string vendorId, out string productId)
        {
            var vendorMatch = VendorIdPattern.Match(name);
            var productMatch = ProductIdPattern.Match(name);
            vendorId = vendorMatch.Success ? vendorMatch.Groups[1].Value : null;
            productId = productMatch.Success ? productMatch.Groups[1].Value : null;
        }

        /// <summary>
        /// Sets the monitored devices that are present: Enabled where the driver runs without a
        /// problem code, else Attached.
        /// </summary>
        private void ReadPresentDevices()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT DeviceID, ConfigManagerErrorCode FROM Win32_PnPEntity WHERE DeviceID LIKE 'USB%' OR DeviceID LIKE 'HID%'"))
                {
                    foreach (ManagementBaseObject entity in searcher.Get())
                    {
                        string vendorId;
                        string productId;
                        ParseIds(entity["DeviceID"] as string ?? string.Empty, out vendorId, out productId);
                        var errorCode = Convert.ToUInt32(entity["ConfigManagerErrorCode"] ?? 0u);
                        lock (_syncRoot)
                        {
                            var device = _monitoredDevices.Keys.FirstOrDefault(known => known.Matches(vendorId, productId));
                            if (device != null && _monitoredDevices[device] != UsbDeviceStatus.Enabled)
                            {
                                _monitoredDevices[device] = errorCode == 0 ? UsbDeviceStatus.Enabled : UsbDeviceStatus.Attached;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                throw new PlatformServicesException("Failed to read the present USB devices.", exception);
            }
        }

        private void OnMessageReceived(object sender, NativeMessageEventArgs e)
        {
            var message = e.Message;
            if (message.Msg != (int)WindowsMessage.WM_DEVICECHANGE || message.LParam == IntPtr.Zero)
            {
                return;
            }

            var eventType = message.WParam.ToInt64();
            if (eventType != DbtDeviceArrival && eventType != DbtDeviceRemoveComplete)
            {
                return;
            }

            var deviceInterface = (DevBroadcastDeviceInterface)Marshal.PtrToStructure(message.LParam, typeof(DevBroadcastDeviceInterface));
            if (deviceInterface.DeviceType != DbtDevtypDeviceInterface)
            {
                return;
            }

            var name = Marshal.PtrToStringUni(IntPtr.Add(message.LParam, DeviceInterfaceNameOffset));
            HandleDeviceInterfaceChange(
                deviceInterface.ClassGuid,
                name,
                eventType == DbtDeviceArrival ? UsbDeviceStatus.Attached : UsbDeviceStatus.Detached);
        }

        private void RegisterForDeviceNotifications()
        {
            var filter = new DevBroadcastDeviceInterface
            {
                Size = Marshal.SizeOf(typeof(DevBroadcastDeviceInterface)),
                DeviceType = DbtDevtypDeviceInterface
            };

            _notificationHandle = RegisterDeviceNotification(_messageProvider.NativeHandle, ref filter, DeviceNotifyAllInterfaceClasses);
            if (_notificationHandle == IntPtr.Zero)
            {
                throw new PlatformServicesException("Failed to register for USB device notifications.");
            }
        }

        private void UnregisterForDeviceNotifications()
        {
            if (_notificationHandle != IntPtr.Zero)
            {
                UnregisterDeviceNotification(_notificationHandle);
                _notificationHandle = IntPtr.Zero;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DevBroadcastDeviceInterface
        {
            public int Size;
            public int DeviceType;
            public int Reserved;
            public Guid ClassGuid;
            public short Name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, ref DevBroadcastDeviceInterface notificationFilter, int flags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);
    }
}
