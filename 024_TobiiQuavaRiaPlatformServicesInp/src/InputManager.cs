namespace Tobii.QuavaRia.PlatformServices.Input
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using global::Microsoft.DirectX.DirectInput;

    /// <summary>
    /// Manages input devices.
    /// </summary>
    public sealed class InputManager : IInputManager
    {
        /// <summary>
        /// Contains a list of all devices
        /// </summary>
        private readonly Dictionary<InputDeviceInfo, InputDevice> deviceList = new Dictionary<InputDeviceInfo, InputDevice>();

        /// <summary>
        /// Initializes a new instance of the <see cref="InputManager"/> class.
        /// </summary>
        /// <param name="deviceFactory">The device factory to use when destroying old instances and creating new ones</param>
        public InputManager(IInputDeviceFactory deviceFactory)
        {
            this.InputDeviceFactory = deviceFactory;
        }

        /// <summary>
        /// Occurs when clear has been called, so subscribers can detach from input still.
        /// </summary>
        public event EventHandler<EventArgs> Clear;

        /// <summary>
        /// Occurs when devices refresh is done.
        /// </summary>
        public event EventHandler<EventArgs> Loaded;

        /// <summary>
        /// Gets a value indicating whether the input manager is loaded.
        /// </summary>
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Gets or sets the input device factory.
        /// </summary>
        private IInputDeviceFactory InputDeviceFactory { get; set; }

        #region "DEVICE INFORMATION METHODS"

        /// <summary>
        /// Reloads all input devices dumping cached ones.
        /// </summary>
        public void RefreshDevices()
        {
            InputDeviceInfo[] info = this.GetDeviceInformation();
            this.LoadDevices(info);
        }

        /// <summary>
        /// Gets supported input devices.
        /// </summary>
        /// <returns>Input Device info regarding every supported found device</returns>
        public InputDeviceInfo[] GetDeviceInformation()
        {
            // Poll all devices
            List<InputDeviceInfo> devices = new List<InputDeviceInfo>();
            // Always have these devices
            devices.Add(new InputDeviceInfo("Keyboard", InputDeviceType.Keyboard));
            devices.Add(new InputDeviceInfo("Mouse", InputDeviceType.Mouse));
            devices.Add(new InputDeviceInfo("KeyboardSwitchEmulator", InputDeviceType.Switch));

            // Find additional devices that are attached and recognized by the system
            foreach (DeviceInstance device in Manager.GetDevices(DeviceClass.GameControl, EnumDevicesFlags.AttachedOnly))
            {
                var device1 = new InputDeviceInfo(device.ProductName, InputDeviceType.Switch);
                device1.InstanceGuid = device.InstanceGuid;
                device1.ProductGuid = device.ProductGuid;
                devices.Add(device1);
            }

            return devices.ToArray();
        }

        /// <summary>
        /// Gets input device information of devices of specific type
        /// </summary>
        /// <param name="deviceType">The device type to find</param>
        /// <returns>Device information of the specified device type, if found.</returns>
        public InputDeviceInfo[] GetDeviceInformation(InputDeviceType deviceType)
        {
            // find devices
            InputDeviceInfo[] devices = this.GetDeviceInformation();
            List<InputDeviceInfo> outDevices = new List<InputDeviceInfo>();

            for (int i = 0; i < devices.Length; i++)
            {
                if (devices[i].DeviceType == deviceType)
                {
                    outDevices.Add(devices[i]);
                }
            }

            return outDevices.ToArray();
        }

        /// <summary>
        /// Gets current created device information for specific device type.
        /// </summary>
        /// <param name="deviceType">The device type to find</param>
        /// <returns>List of device information</returns>
        /// <exception cref="System.InvalidOperationException">Thrown when the class has not been initialized prior by calling RefreshDevices or GetDeviceInformation.</exception>
        public InputDeviceInfo[] GetCachedDeviceInformation(InputDeviceType deviceType)
        {
            if (!this.IsLoaded)
            {
                throw new InvalidOperationException("InputManager has not been initialized");
            }

            List<InputDeviceInfo> cachedDevices = new List<InputDeviceInfo>();
            IEnumerable<InputDeviceInfo> devices = this.deviceList.Keys.Where(devInfo => devInfo.DeviceType == deviceType);
            cachedDevices.AddRange(devices);
            return cachedDevices.ToArray();
        }

        /// <summary>
        /// Gets a device configuration for a device specified by supplied device info.
        /// </summary>
        /// <param name="deviceInfo">The particular device to look for.</param>
        /// <returns>Configuration of the specified device.</returns>
        /// <exception cref="System.ArgumentException">Thrown when device does not exist in current list of devices.</exception>
        /// <exception cref="System.ObjectDisposedException">Thrown when device is on disposed state.</exception>
        public InputDeviceConfig GetDeviceConfiguration(InputDeviceInfo deviceInfo)
        {
            if (this.deviceList.ContainsKey(deviceInfo))
            {
                return this.deviceList[deviceInfo].DeviceConfig;
            }

            throw new ArgumentException("Device does not exist.", "deviceInfo");
        }

        /// <summary>
        /// Gets a device for a device specified by supplied device info.
        /// </summary>
        /// <param name="deviceInfo">The particular device to look for.</param>
        /// <returns>Configuration of the specified device.</returns>
        /// <exception cref="System.ArgumentException">Thrown when device does not exist in current list of devices.</exception>
        /// <exception cref="System.ObjectDisposedException">Thrown when device is on disposed state.</exception>
        public InputDevice GetDevice(InputDeviceInfo deviceInfo)
        {
            if (this.deviceList.ContainsKey(deviceInfo))
            {
                return this.deviceList[deviceInfo];
            }

            throw new ArgumentException("Device does not exist.", "deviceInfo");
        }
        #endregion

        #region "HANDLER METHODS"

        /// <summary>
        /// Adds the specified aggregated input device button click event handler to a device.
        /// </summary>
        /// <param name="deviceInfo">Information regarding what device to handler to be added to.</param>
        /// <param name="handler">Handler to be added.</param>
        /// <exception cref="System.ArgumentException">Thrown when device does not exist in current list of devices.</exception>
        /// <exception cref="System.ObjectDisposedException">Thrown when device is on disposed state.</exception>
        public void AddClickHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler)
        {
            if (this.deviceList.ContainsKey(deviceInfo))
            {
                this.deviceList[deviceInfo].Click += handler;
            }
            else
            {
                throw new ArgumentException("Device does not exist.", "deviceInfo");
            }
        }

        /// <summary>
        /// Adds the specified raw input device button event handler to a device.
        /// </summary>
        /// <param name="deviceInfo">Information regarding what device to handler to be added to.</param>
        /// <param name="handler">Handler to be added.</param>
        /// <exception cref="System.ArgumentException">Thrown when device does not exist in current list of devices.</exception>
        /// <exception cref="System.ObjectDisposedException">Thrown when device is on disposed state.</exception>
        public void AddRawInputHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler)
        {
            if (this.deviceList.ContainsKey(deviceInfo))
            {
                this.deviceList[deviceInfo].RawInput += handler;
            }
            else
            {
                throw new ArgumentException("Device does not exist.", "deviceInfo");
            }
        }

        /// <summary>
        /// Removes the specified aggregated input device button click event handler from a device.
        /// </summary>
        /// <param name="deviceInfo">Information regarding what device to handler to be removed from.</param>
        /// <param name="handler">Handler to be removed.</param>
        /// <exception cref="System.ObjectDisposedException">Thrown when device is on disposed state.</exception>
        public void RemoveClickHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler)
        {
            if (this.deviceList.ContainsKey(deviceInfo))
            {
                this.deviceList[deviceInfo].Click -= handler;
            }
        }

        /// <summary>
        /// Removes the specified raw input device button event handler from a device.
        /// </summary>
        /// <param name="deviceInfo">Information regarding what device to handler to be removed from.</param>
        /// <param name="handler">Handler to be removed.</param>
        /// <exception cref="System.ObjectDisposedException">Thrown when device is on disposed state.</exception>
        public void RemoveRawInputHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler)
        {
            if (this.deviceList.ContainsKey(deviceInfo))
            {
                this.deviceList[deviceInfo].RawInput -= handler;
            }
        }

        #endregion

        #region "DEVICE SETTER/GETTERS"

        /// <summary>
        /// Sets whatever a device should be enabled.
        /// </summary>
        /// <param name="deviceInfo">Information regarding what device to enable.</param>
        /// <param name="enabled">Boolean representing what state the device should be set in.</param>
        /// <exception cref="System.ArgumentException">Thrown when device does not exist in current list of devices.</exception>
        /// <exception cref="System.ObjectDisposedException">Thrown when device is on disposed state.</exception>
        public void SetDeviceEnabled(InputDeviceInfo deviceInfo, bool enabled)
        {
            if (this.deviceList.ContainsKey(deviceInfo))
            {
                this.deviceList[deviceInfo].Enabled = enabled;
            }
            else
            {
                throw new ArgumentException("Device does not exist.", "deviceInfo");
            }
        }

        /// <summary>
        /// Gets whatever a device is enabled or not.
        /// </summary>
        /// <param name="deviceInfo">Information regarding what device to check enabled state on.</param>
        /// <returns>Boolean representing the device's current enabled state.</returns>
        /// <exception cref="System.ArgumentException">Thrown when device does not exist in current list of devices.</exception>
        /// <exception cref="System.ObjectDisposedException">Thrown when device is on disposed state.</exception>
        public bool IsDeviceEnabled(InputDeviceInfo deviceInfo)
        {
            if (this.deviceList.ContainsKey(deviceInfo))
            {
                return this.deviceList[deviceInfo].Enabled;
            }

            throw new ArgumentException("Device does not exist.", "deviceInfo");
        }

        /// <summary>
        /// Gets the unique identifier for a device.
        /// </summary>
        /// <param name="deviceInfo">Contains the device info.</param>
        /// <returns>The relative identifier of the instance.</returns>
        public int GetUniqueIdentifierForDevice(InputDeviceInfo deviceInfo)
        {
            return deviceInfo.GetHashCode();
        }
        #endregion

        #region CLEAR AND CREATE DEVICES

        /// <summary>
        /// Disposes and removes all created devices.
        /// </summary>
        private void ClearDevices()
        {
            this.RaiseEvent(this.Clear, EventArgs.Empty);

            // Remove devices (this changes this list, so need a copy)
            foreach (var device in this.deviceList.Values.ToList())
            {
                device.Dispose();
            }

            this.deviceList.Clear();
            this.IsLoaded = false;
        }

        /// <summary>
        /// Loads all devices specified in the device list.
        /// </summary>
        /// <param name="devices">List of devices to show.</param>
        private void LoadDevices(InputDeviceInfo[] devices)
        {
            if (devices == null)
            {
                throw new ArgumentNullException("devices");
            }

            this.ClearDevices();

            // Create new devices
            foreach (InputDeviceInfo dev in devices)
            {
                InputDevice device = this.InputDeviceFactory.CreateDevice(dev);
                if (device != null)
                {
                    this.deviceList.Add(dev, device);
                }
            }

            this.IsLoaded = true;
            this.RaiseEvent(this.Loaded, EventArgs.Empty);
        }
        #endregion

        private void RaiseEvent(EventHandler<EventArgs> eventHandler, EventArgs e)
        {
            EventHandler<EventArgs> handler = eventHandler;
            if (handler != null) handler(this, e);
        }
    }
}
