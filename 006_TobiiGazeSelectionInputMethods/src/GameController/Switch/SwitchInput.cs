using System;
using System.Windows.Threading;
using Tobii.GazeSelection.InputMethods.GameController.Usb;
using Tobii.GazeSelection.InputMethods.Triggers;
using ZalreRia.SharedComponents.IO.Usb;
using ZalreRia.SharedComponents.Logging;
using EventHandler = System.EventHandler;

namespace Tobii.GazeSelection.InputMethods.GameController.Switch
{
    /// <summary>
    /// Switch control specifics for GameControllerInputMethods class.
    /// </summary>
    public sealed class SwitchInput : InputMethod, ISwitchInput
    {
        /// <summary>
        /// Static, so all SwitchInput instances serialize their device refreshes.
        /// </summary>
        private static readonly object UsbDeviceStatusChangedLock = new object();

        private readonly IInputManager _inputManager;

        private readonly MessageWindow _messageWindow;

        private readonly IUsbDeviceMonitor _usbDeviceMonitor;

        private readonly DispatcherTimer _usbDeviceStatusChangedTimer;

        public SwitchInput(IInputManager inputManager)
            : base(inputManager)
        {
            _usbDeviceStatusChangedTimer = new DispatcherTimer();
            _usbDeviceStatusChangedTimer.Tick += UsbDeviceStatusChangedCallback;
            // Plug and unplug notices arrive in bursts; each one restarts this 500 ms timer, so a
            // burst leads to one refresh after it settles.
            _usbDeviceStatusChangedTimer.Interval = TimeSpan.FromMilliseconds(500);

            _inputManager = inputManager;
            _messageWindow = new MessageWindow();
            _usbDeviceMonitor = new UsbDeviceMonitor(_messageWindow);

            InitDetectionOfNewUsbDevices();
            // Devices already attached are loaded at start, because the monitor reports only later
            // changes.
            RefreshDevices();
        }

        public void AddEventHandler(EventHandler<InputDeviceEventArgs> handler)
        {
            AddClickHandler(handler);
        }

        public void RemoveEventHandler(EventHandler<InputDeviceEventArgs> handler)
        {
            RemoveClickHandler(handler);
        }

        /// <summary>
        /// Refresh the device list
        /// </summary>
        public void RefreshDevices()
        {
            _inputManager.RefreshDevices();
        }

        public void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _usbDeviceMonitor.IsEnabled = false;
                _usbDeviceMonitor.DeviceStatusChanged -= OnUsbDeviceStatusChanged;
                _usbDeviceStatusChangedTimer.Stop();
                _usbDeviceStatusChangedTimer.Tick -= UsbDeviceStatusChangedCallback;
                var disposableMonitor = _usbDeviceMonitor as IDisposable;
                if (disposableMonitor != null)
                {
                    disposableMonitor.Dispose();
                }

                _messageWindow.Dispose();
            }
        }

        public new void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Overload the click related method to filter out what is a switch and what is not
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClick(InputDeviceEventArgs e)
        {
            // Button3 has value 2, so this covers every zero-based button index from 2 up; Button1
            // and Button2 always pass.
            if (e.ButtonValue >= (int)SwitchButton.Button3)
            {
                // Product and vendor ids are compared case-insensitively; both must match for the
                // event to be dropped.
                if (string.Compare(e.DeviceInfo.ProductId, KnownUsbDevices.CXControllerRev1.PhysicalId,
                    true, System.Globalization.CultureInfo.CurrentCulture) == 0
                    &&
                    string.Compare(e.DeviceInfo.VendorId, KnownUsbDevices.CXControllerRev1.VendorId,
                    true, System.Globalization.CultureInfo.CurrentCulture) == 0)
                {
                    // Filter out values from these cable as they sends switch events on the sw3+ buttons (sw1 & sw2)
                    return;
                }

                if (string.Compare(e.DeviceInfo.ProductId, KnownUsbDevices.CXControllerRev2.PhysicalId,
                    true, System.Globalization.CultureInfo.CurrentCulture) == 0
                    &&
                    string.Compare(e.DeviceInfo.VendorId, KnownUsbDevices.CXControllerRev2.VendorId,
                    true, System.Globalization.CultureInfo.CurrentCulture) == 0)
                {
                    // Filter out values from these cable as they sends switch events on the sw3+ buttons (sw1 & sw2) too
                    return;
                }
            }

            base.OnClick(e);
        }

        /// <summary>
        /// Detect when usb device is connected and reecnected.
        /// </summary>
        private void InitDetectionOfNewUsbDevices()
        {
            // xbox device
            _usbDeviceMonitor.AddMonitoringOfDevice(KnownUsbDevices.JoyCableA6700);

            // snap device
            _usbDeviceMonitor.AddMonitoringOfDevice(KnownUsbDevices.JoyCable2);

            // cx controller, i-series active with buttons cable
            _usbDeviceMonitor.AddMonitoringOfDevice(KnownUsbDevices.CXControllerRev1);
            
            // cx controller, i-series active with buttons cable
            _usbDeviceMonitor.AddMonitoringOfDevice(KnownUsbDevices.CXControllerRev2);

            // PC Eye Plus Switch, Switch supported by the PC Eye Plus that sends as regular hid device and uses the
            // SwitchInput class to handle inputs
            _usbDeviceMonitor.AddMonitoringOfDevice(KnownUsbDevices.PCEyePlusSwitch);

            // EyeMobile+ switch
            _usbDeviceMonitor.AddMonitoringOfDevice(KnownUsbDevices.EyeMobilePlusSwitch);
            
            // Enable generic hid monitoring
            _usbDeviceMonitor.MonitorHid = true;
            
            // The handler is attached before monitoring is switched on, so no status change is
            // raised with no listener.
            _usbDeviceMonitor.DeviceStatusChanged += OnUsbDeviceStatusChanged;
            _usbDeviceMonitor.IsEnabled = true;
        }

        private void OnUsbDeviceStatusChanged(object sender, UsbDeviceStatusChangedEventArgs e)
        {
            UsbDeviceInfo deviceInfo = e.Device;
            
            // Only HID devices start a refresh; other USB changes are ignored.
            if (deviceInfo.DeviceType == UsbDeviceType.HumanInterfaceDevice)
            {
                Log.Info(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Usb device status change event received for game controller {0}", deviceInfo));
                // Start on a running DispatcherTimer restarts the interval, which debounces
                // repeated notices.
                _usbDeviceStatusChangedTimer.Start();
            }
        }

        private void UsbDeviceStatusChangedCallback(object o, EventArgs e)
        {
            lock (UsbDeviceStatusChangedLock)
            {
                // Stopped first so that one burst of notices triggers one refresh, not a refresh
                // every 500 ms.
                _usbDeviceStatusChangedTimer.Stop();
                RefreshDevices();
            }
        }
    }
}
