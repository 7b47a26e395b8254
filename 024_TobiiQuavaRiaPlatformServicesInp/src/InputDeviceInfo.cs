using System;

namespace Tobii.QuavaRia.PlatformServices.Input
{
    /// <summary>
    /// Provides device information for the owning input device
    /// </summary>
    public sealed class InputDeviceInfo
    {
        /// <summary>
        /// Contains a value indicating the true name of the device
        /// </summary>
        private readonly string _deviceName;

        /// <summary>
        /// Contains a value indicating what the device is currently
        /// </summary>
        private readonly InputDeviceType _type;

        /// <summary>
        /// Contains the device's instance guid
        /// </summary>
        private Guid _instanceGuid = Guid.Empty;

        /// <summary>
        /// Contains the device's product guid
        /// </summary>
        private Guid _productGuid = Guid.Empty;

        /// <summary>
        /// Contains a value indicating the user friendly name of the device
        /// </summary>
        private string _friendlyName = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputDeviceInfo"/> class.
        /// </summary>
        /// <param name="deviceName">Device name required.</param>
        /// <param name="type">Device type required.</param>
        public InputDeviceInfo(string deviceName, InputDeviceType type)
        {
            if (string.IsNullOrEmpty(deviceName))
            {
                throw new ArgumentNullException("deviceName");
            }
            this._deviceName = deviceName;
            this._type = type;
            this.Vid = string.Empty;
            this.Pid = string.Empty;            
        }
        
        /// <summary>
        /// Gets or sets the user friendly name
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Thrown when value is null</exception>
        public string FriendlyName
        {
            get
            {
                return this._friendlyName;
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("FriendlyName");
                }
                
                this._friendlyName = value;                              
            }
        }

        /// <summary>
        /// Gets the device name.
        /// </summary>
        /// <remarks>
        /// The true name of the device containing vendor id, product id, firmware, etc.
        /// </remarks>
        public string DeviceName
        {
            get
            {
                return this._deviceName;
            }
        }

        /// <summary>
        /// Gets the device type.
        /// </summary>
        public InputDeviceType DeviceType
        {
            get
            {
                return this._type;
            }
        }

        /// <summary>
        /// Gets or sets the device instance GUID.
        /// </summary>
        public Guid InstanceGuid
        {
            get
            {
                return this._instanceGuid;
            }

            set
            {
                this._instanceGuid = value;
            }
        }

        /// <summary>
        /// Gets or sets the device product GUID.
        /// </summary>
        public Guid ProductGuid
        {
            get
            {
                return this._productGuid;
            }

            set
            {
                this._productGuid = value;
                if (this._productGuid != Guid.Empty)
                {
                    string val = this._productGuid.ToString();
                    this.Pid = val.Substring(0, 4);
                    this.Vid = val.Substring(4, 4);
                }
            }
        }

        /// <summary>
        /// Gets the Vendor ID
        /// </summary>
        public string Vid { get; private set; }

        /// <summary>
        /// Gets the Product ID
        /// </summary>
        public string Pid { get; private set; }

        /// <summary>
        /// Gets or sets whatever amount of buttons an device has
        /// </summary>
        /// <remarks>
        /// This is the maximum amount of buttons in a device.
        /// Will only work for DirectInput devices.
        /// For keyboards use 0.
        /// For mice, this is the amount of non wheel buttons,
        /// mouse specific class takes this into account.
        /// </remarks>
        public int NumberOfButtons { get; set; }

        /// <summary>
        /// Checks if any device info instance is equal with this
        /// </summary>
        /// <param name="obj">Instance to test against this one</param>
        /// <returns>True if objects are equal.</returns>
        public override bool Equals(object obj)
        {
            var test = obj as InputDeviceInfo;
            return test != null
                && test.DeviceName == this.DeviceName
                && test.DeviceType == this.DeviceType
                && test.InstanceGuid == this.InstanceGuid
                && test.ProductGuid == this.ProductGuid;
        }

        /// <summary>
        /// Gets a value indicating the hash code for this object
        /// </summary>
        /// <returns>The hash code for the true name and the instance guid combined</returns>
        public override int GetHashCode()
        {
            return this.DeviceName.GetHashCode() ^ this.InstanceGuid.GetHashCode();
        }

        /// <summary>
        /// Method for presenting the object to the user in a String format
        /// </summary>
        /// <returns>String equivalent of object
        /// </returns>
        public override string ToString()
        {
            if (this.FriendlyName == string.Empty)
            {
                return this.DeviceName;
            }

            return this.FriendlyName;
        }
    }
}
