using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.DirectX.DirectInput;

using ZalreRia.SharedComponents.IO.Usb;
using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.InputMethods.GameController
{
    /// <summary>
    /// Handles static information about the physical devices and the created game devices.
    /// </summary>
    public sealed class InputManager : IInputManager
    {
        /// <summary>
        /// Cache of devices.
        /// </summary>
        private readonly Dictionary<InputDeviceInfo, InputDevice> _deviceList = new Dictionary<InputDeviceInfo, InputDevice>();

        public InputManager()
        {
        }

        /// <summary>
        /// Occurs before the input manager is cleared.
        /// </summary>
        public event EventHandler<EventArgs> Clear;

        /// <summary>
        /// Occurs when initialized.
        /// </summary>
        public event EventHandler<EventArgs> Loaded;

        /// <summary>
        /// Gets a value indicating whether the input manager is initialized.
        /// </summary>
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Clears devices.
        /// </summary>
        public void ClearDevices()
        {
            // Raised before disposal so listeners can still disable devices. After Dispose, a
            // device's Enabled and event accessors throw ObjectDisposedException.
            RaiseEvent(Clear, EventArgs.Empty);

            var devices = _deviceList.Values.ToList();

            foreach (var device in devices)
            {
                device.Dispose();
            }

            _deviceList.Clear();

            // Until the next LoadDevices, GetCachedDeviceInformation throws and device lookups
            // fail.
            IsLoaded = false;
        }

        /// <summary>
        /// Initialize devices.
        /// </summary>
        public void RefreshDevices()
        {
            var devices = GetDeviceInformation();

            LoadDevices(devices);
        }

        /// <summary>
        /// Initialize devices.
        /// </summary>
        /// <param name="devices">Devices to load.</param>
        /// <exception cref="ArgumentNullException">Argument is null.</exception>
        public void LoadDevices(InputDeviceInfo[] devices)
        {
            if (devices == null)
            {
                throw new ArgumentNullException("devices");
            }

            // This also raises Clear, and IsLoaded stays false until every device is added. Two
            // infos equal under InputDeviceInfo.Equals make Dictionary.Add throw
            // ArgumentException, leaving a partial list that is not marked loaded.
            ClearDevices();

            foreach (var info in devices)
            {
                InputDevice inputDevice = CreateDevice(info);
                if (inputDevice != null)
                {
                    _deviceList.Add(info, inputDevice);
                }
            }

            IsLoaded = true;

            // Raised after IsLoaded is set, so handlers can call GetCachedDeviceInformation, which
            // throws while the manager is unloaded.
            RaiseEvent(Loaded, EventArgs.Empty);
        }

        /// <summary>
        /// Gets information about the devices attached to computer.
        /// </summary>
        public InputDeviceInfo[] GetDeviceInformation()
        {
            // Only attached game controllers are listed. The two known switch products pass only
            // when the entry reports Usage 5 on UsagePage 1; every other product passes
            // unfiltered.
            var supportedDevices = Manager.GetDevices(DeviceClass.GameControl, EnumDevicesFlags.AttachedOnly)
                .Cast<DeviceInstance>()
                .Where(device => (device.ProductName != KnownUsbDevices.PCEyePlusSwitch.DeviceName && device.ProductName != KnownUsbDevices.EyeMobilePlusSwitch.DeviceName) || (device.Usage == 5 && device.UsagePage == 1));

            // Keys are built from ProductName and both GUIDs; the ProductGuid setter also fills
            // VendorId and ProductId.
            var allDevices = supportedDevices.Select(device => new InputDeviceInfo(device.ProductName) {InstanceGuid = device.InstanceGuid, ProductGuid = device.ProductGuid } );

            return allDevices.ToArray();
        }

        /// <summary>
        /// Gets Information about the devices currently used in this manager.
        /// </summary>
        public InputDeviceInfo[] GetCachedDeviceInformation()
        {
            if (!IsLoaded)
            {
                throw new InvalidOperationException("InputManager has not been initialized");
            }

            return _deviceList.Keys.ToArray();
        }

        /// <summary>
        /// Gets the device with the given information.
        /// </summary>
        public InputDevice GetDevice(InputDeviceInfo deviceInfo)
        {
            // A null deviceInfo makes the dictionary throw ArgumentNullException instead.
            if (!_deviceList.ContainsKey(deviceInfo))
            {
                throw new ArgumentException(@"Device does not exist.", "deviceInfo");
            }
            return _deviceList[deviceInfo];
        }

        /// <summary>
        /// Adds a click handler to the device.
        /// </summary>
        /// <param name="deviceInfo">Device to add handler to.</param>
        /// <param name="handler">Handler to add.</param>
        /// <exception cref="ArgumentException">Device does not exist.</exception>
        public void AddClickHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler)
        {
            if (_deviceList.ContainsKey(deviceInfo))
            {
                _deviceList[deviceInfo].Click += handler;
            }
            else
            {
                throw new ArgumentException(@"Device does not exist.", "deviceInfo");
            }
        }

        /// <summary>
        /// Adds a raw input handler to the device.
        /// </summary>
        /// <param name="deviceInfo">Device to add handler to.</param>
        /// <param name="handler">Handler to add.</param>
        /// <exception cref="ArgumentException">Device does not exist.</exception>
        public void AddRawInputHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler)
        {
            if (_deviceList.ContainsKey(deviceInfo))
            {
                _deviceList[deviceInfo].RawInput += handler;
            }
            else
            {
                throw new ArgumentException(@"Device does not exist.", "deviceInfo");
            }
        }

        /// <summary>
        /// Removes a click handler from the device.
        /// </summary>
        /// <param name="deviceInfo">Device to remove handler from.</param>
        /// <param name="handler">Handler to remove.</param>
        public void RemoveClickHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler)
        {
            // Removal is silently skipped for unknown devices, while the add and enable methods
            // throw.
            if (_deviceList.ContainsKey(deviceInfo))
            {
                _deviceList[deviceInfo].Click -= handler;
            }
        }

        /// <summary>
        /// Removes a raw input handler from the device.
        /// </summary>
        /// <param name="deviceInfo">Device to remove handler from.</param>
        /// <param name="handler">Handler to remove.</param>
        public void RemoveRawInputHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler)
        {
            if (_deviceList.ContainsKey(deviceInfo))
            {
                _deviceList[deviceInfo].RawInput -= handler;
            }
        }

        /// <summary>
        /// Sets device as enabled or disabled.
        /// </summary>
        /// <param name="deviceInfo">Device to set.</param>
        /// <param name="enabled">True to set as enabled, false to set as disabled.</param>
        /// <exception cref="ArgumentException">Device does not exist.</exception>
        public void SetDeviceEnabled(InputDeviceInfo deviceInfo, bool enabled)
        {
            if (_deviceList.ContainsKey(deviceInfo))
            {
                _deviceList[deviceInfo].Enabled = enabled;
            }
            else
            {
                throw new ArgumentException(@"Device does not exist.", "deviceInfo");
            }
        }

        /// <summary>
        /// Gets device state.
        /// </summary>
        /// <param name="deviceInfo">Device to get state for.</param>
        /// <returns>True if device is enabled and false otherwise.</returns>
        /// <exception cref="ArgumentException">Device does not exist.</exception>
        public bool IsDeviceEnabled(InputDeviceInfo deviceInfo)
        {
            if (_deviceList.ContainsKey(deviceInfo))
            {
                return _deviceList[deviceInfo].Enabled;
            }
            throw new ArgumentException(@"Device does not exist.", "deviceInfo");
        }

        /// <summary>
        /// Gets unique idientifier for device.
        /// </summary>
        public int GetUniqueIdentifierForDevice(InputDeviceInfo deviceInfo)
        {
            // Infos that are equal under Equals get the same value, since the hash covers only
            // DeviceName and InstanceGuid.
            return deviceInfo.GetHashCode();
        }

        /// <summary>
        /// Creates device from input device information.
        /// </summary>
        private static InputDevice CreateDevice(InputDeviceInfo deviceInfo)
        {
            // Every device, whatever its kind, is wrapped as a SwitchDevice.
            return new Switch.SwitchDevice(deviceInfo);
        }

        /// <summary>
        /// Raise the event.
        /// </summary>
        private void RaiseEvent(EventHandler<EventArgs> eventHandler, EventArgs e)
        {
            var handler = eventHandler;
            if (handler != null)
            {
                handler.Invoke(this, e);
            }
        }
    }
}
