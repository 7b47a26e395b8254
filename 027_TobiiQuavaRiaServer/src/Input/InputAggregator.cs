using System;
using Tobii.QuavaRia.Server;
using Tobii.QuavaRia.Server.Interaction;
using Tobii.QuavaRia.PlatformServices.Input;
using Tobii.QuavaRia.PlatformServices.Usb;
using ZalreRia.SharedComponents.IO.Usb;
using Tobii.QuavaRia.Common;
using System.Windows.Threading;
using Tobii.QuavaRia.Server.Platform;

namespace Tobii.QuavaRia.Server.Input
{
    /// <summary>
    /// InputAggregator class.
    /// </summary>
    public sealed class InputAggregator : IInputAggregator, IUsbDeviceAware
    {
        private readonly IInputManager _inputManager;
        private readonly KeyboardInput _keyboardInput;
        private readonly MouseInput _mouseInput;
        private readonly SwitchInput _switchInput;
        private readonly IErrorReportingService _errorReportingService;
        private readonly DispatcherTimer _usbDeviceStatusChangedTimer;

        /// <summary>
        /// Creates a input aggregator.
        /// </summary>
        /// <param name="inputManager"></param>
        /// <param name="errorReportingService"></param>
        public InputAggregator(IInputManager inputManager, IErrorReportingService errorReportingService)
        {
            if (inputManager == null)
            {
                throw new ArgumentNullException("inputManager");
            }

            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }

            // A DispatcherTimer ticks on the thread that created it, so construct this object on a
            // thread with a running dispatcher.
            _usbDeviceStatusChangedTimer = new DispatcherTimer();
            _usbDeviceStatusChangedTimer.Tick += UsbDeviceStatusChangedCallback;
            _usbDeviceStatusChangedTimer.Interval = TimeSpan.FromMilliseconds(500);

            _errorReportingService = errorReportingService;

            _inputManager = inputManager;
            // Devices are refreshed before the keyboard, mouse and switch inputs are built so that
            // those see the current device list.
            _inputManager.RefreshDevices();

            _keyboardInput = new KeyboardInput(inputManager, _errorReportingService);
            _mouseInput = new MouseInput(inputManager, _errorReportingService);
            _switchInput = new SwitchInput(inputManager, _errorReportingService);
        }

        /// <summary>
        /// Returns the keyboard input.
        /// </summary>
        public KeyboardInput Keyboard
        {
            get { return _keyboardInput; }
        }

        /// <summary>
        /// Returns the mouse input.
        /// </summary>
        public IMouseInput Mouse
        {
            get { return _mouseInput; }
        }

        /// <summary>
        /// Returns the switch input.
        /// </summary>
        public ISwitchInput Switch
        {
            get { return _switchInput; }
        }

        /// <summary>
        /// Eye tracker devices are excluded so that connecting or removing the tracker itself never
        /// causes an input device refresh.
        /// </summary>
        public void DeviceStatusChanged(UsbDeviceInfo deviceInfo, UsbDeviceStatus status)
        {
            if (deviceInfo.DeviceType == UsbDeviceType.HumanInterfaceDevice
                && deviceInfo != PlatformKnownUsbDevices.TobiiIsPlatformUsb
                && deviceInfo != PlatformKnownUsbDevices.TobiiEyeXController
                && deviceInfo != PlatformKnownUsbDevices.TobiiPcEyeExplore
                && deviceInfo != PlatformKnownUsbDevices.TobiiIs4
                && deviceInfo != PlatformKnownUsbDevices.TobiiIs4ISeries
                && deviceInfo != PlatformKnownUsbDevices.TobiiIs4PcEyeMini
                )
            {
                _errorReportingService.LogInfoFormat("Usb device status change event received for game controller {0}", deviceInfo.ToString());

                // If there are many usb device(human interface) status changed messages within 500 milliseconds,
                // we only yield one "input device refresh", because several messages may come in a short time.
                _usbDeviceStatusChangedTimer.Start();
            }
        }

        /// <summary>
        /// Start refreshing input device after 500 milliseconds when a human interface device is attached or removed.
        /// This is a kind of "debounce" in electronics.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        void UsbDeviceStatusChangedCallback(object o, EventArgs e)
        {
            lock (_lock)
            {
                // Stop first so the timer fires once per burst instead of every 500 ms.
                _usbDeviceStatusChangedTimer.Stop();
                _inputManager.RefreshDevices();
            }
        }

        /// <summary>
        /// Object for locking code section.
        /// </summary>
        private static readonly object _lock = new object();
    }
}
