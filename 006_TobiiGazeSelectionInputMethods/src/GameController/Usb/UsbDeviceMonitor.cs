using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using ZalreRia.SharedComponents.IO.Usb;
using ZalreRia.SharedComponents.Logging;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.InputMethods.GameController.Usb
{
    /// <summary>
    /// Watches the WM_DEVICECHANGE messages of a message window for device interfaces that arrive
    /// or are removed. A monitored device is recognised by the VID and PID in the interface name;
    /// with MonitorHid set, any other HID device is reported too. Nothing is reported while
    /// IsEnabled is false.
    /// </summary>
    public class UsbDeviceMonitor : IUsbDeviceMonitor, IDisposable
    {
        private const int WmDeviceChange = 0x0219;
        private const int DbtDeviceArrival = 0x8000;
        private const int DbtDeviceRemoveComplete = 0x8004;
        private const int DbtDevtypDeviceInterface = 5;
        private const int DeviceNotifyWindowHandle = 0;
        private const int DeviceNotifyAllInterfaceClasses = 4;
        private const int DeviceInterfaceNameOffset = 28;

        private static readonly Guid HidInterfaceClass = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");
        private static readonly Regex VendorIdPattern = new Regex("VID_([0-9A-F]{4})", RegexOptions.IgnoreCase);
        private static readonly Regex ProductIdPattern = new Regex("PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);

        private readonly MessageWindow _messageWindow;
        private readonly Dictionary<UsbDeviceInfo, UsbDeviceStatus> _monitoredDevices = new Dictionary<UsbDeviceInfo, UsbDeviceStatus>();
        private readonly object _syncRoot = new object();
        private IntPtr _notificationHandle = IntPtr.Zero;
        private bool _isEnabled;

        public UsbDeviceMonitor(MessageWindow messageWindow)
        {
            if (messageWindow == null)
            {
                throw new ArgumentNullException("messageWindow");
            }

            _messageWindow = messageWindow;
            _messageWindow.MessageReceived += OnMessageReceived;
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

        public void RemoveMonitoringOfDevice(UsbDeviceInfo deviceInfo)
        {
            lock (_syncRoot)
            {
                _monitoredDevices.Remove(deviceInfo);
            }
        }

        public void Dispose()
        {
            IsEnabled = false;
            _messageWindow.MessageReceived -= OnMessageReceived;
        }

        /// <summary>
        /// Handles one device interface that arrived or was removed, named as Windows names it
        /// (for example \\?\HID#VID_046D&amp;PID_C21D#...).
        /// </summary>
        private void HandleDeviceInterfaceChange(Guid interfaceClass, string interfaceName, UsbDeviceStatus status)
        {
            if (!_isEnabled || interfaceName == null)
            {
                return;
            }

            var vendorMatch = VendorIdPattern.Match(interfaceName);
            var productMatch = ProductIdPattern.Match(interfaceName);
            var vendorId = vendorMatch.Success ? vendorMatch.Groups[1].Value : null;
            var productId = productMatch.Success ? productMatch.Groups[1].Value : null;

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

        private void OnMessageReceived(object sender, NativeMessageEventArgs e)
        {
            var message = e.Message;
            if (message.Msg != WmDeviceChange || message.LParam == IntPtr.Zero)
            {
                return;
            }

            var eventType = message.WParam.ToInt64();
            if (eventType != DbtDeviceArrival && eventType != DbtDeviceRemoveComplete)
            {
                return;
            }

            var header = (DevBroadcastHeader)Marshal.PtrToStructure(message.LParam, typeof(DevBroadcastHeader));
            if (header.DeviceType != DbtDevtypDeviceInterface)
            {
                return;
            }

            var deviceInterface = (DevBroadcastDeviceInterface)Marshal.PtrToStructure(message.LParam, typeof(DevBroadcastDeviceInterface));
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

            try
            {
                _notificationHandle = RegisterDeviceNotification(_messageWindow.NativeHandle, ref filter, DeviceNotifyWindowHandle | DeviceNotifyAllInterfaceClasses);
            }
            catch (Exception exception)
            {
                Log.Warn("Could not register for USB device notifications.", exception);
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
        private struct DevBroadcastHeader
        {
            public int Size;
            public int DeviceType;
            public int Reserved;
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
