using System;

using ZalreRia.SharedComponents.IO.Usb;

namespace Tobii.GazeSelection.InputMethods.GameController
{
    /// <summary>
    /// Information about a physical input device.
    /// </summary>
    public sealed class InputDeviceInfo
    {
        /// <summary>
        /// Unique name from info provided.
        /// </summary>
        private readonly string _deviceName;

        private Guid _instanceGuid = Guid.Empty;
        private Guid _productGuid = Guid.Empty;
        private string _friendlyName = string.Empty;

        /// <summary>
        /// Constructor.
        /// </summary>
        public InputDeviceInfo(string deviceName)
        {
            // An empty name is also rejected, with ArgumentNullException.
            if (string.IsNullOrEmpty(deviceName))
            {
                throw new ArgumentNullException("deviceName");
            }

            _deviceName = deviceName;

            VendorId = string.Empty;
            ProductId = string.Empty;
        }

        /// <summary>
        /// Gets or sets the friendly input device name.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                return _friendlyName;
            }
            set
            {
                // Null and empty are rejected, so FriendlyName is empty only until it is first
                // set.
                if (string.IsNullOrEmpty(value))
                {
                    throw new InputDeviceException("Not initialized. FriendlyName is null.");
                }
                _friendlyName = value;
            }
        }

        /// <summary>
        /// Gets the unique name of the device.
        /// </summary>
        public string DeviceName
        {
            get
            {
                return _deviceName;
            }
        }

        /// <summary>
        /// Gets the number of buttons on the device.
        /// </summary>
        public int NumberOfButtons { get; set; }

        /// <summary>
        /// Gets or sets the unique instance identification.
        /// </summary>
        public Guid InstanceGuid
        {
            get
            {
                return _instanceGuid;
            }
            set
            {
                _instanceGuid = value;
            }
        }

        /// <summary>
        /// Gets or sets Product identification.
        /// </summary>
        /// <remarks>(High 2 bytes are the ProductID and Low 
        /// 2 bytes are the VendorID, VendorId.ToString() = "045E0276" ) </remarks>
        public Guid ProductGuid
        {
            get
            {
                return _productGuid;
            }
            set
            {
                _productGuid = value;

                // Setting Guid.Empty leaves the previous VendorId and ProductId in place.
                if (_productGuid != Guid.Empty)
                {
                    // The default format is lower-case hex. A GUID string starting "12345678-"
                    // gives ProductId "1234" and VendorId "5678".
                    var guid = _productGuid.ToString();
                    ProductId = guid.Substring(0, 4);
                    VendorId = guid.Substring(4, 4);
                }
            }
        }

        /// <summary>
        /// Gets the Vendor identification.
        /// </summary>
        /// <remarks>(0x045E is the VendorID, VendorId.ToString() = "045E" )</remarks>
        public string VendorId { get; private set; }

        /// <summary>
        /// Gets the HID Product identification.
        /// </summary>
        /// <remarks>(0x0276 is the ProductID, ProductId.ToString() = "0276" )</remarks>
        public string ProductId { get; private set; }

        /// <summary>
        /// Implements system object Equals method.
        /// </summary>
        public override bool Equals(object obj)
        {
            var info = obj as InputDeviceInfo;
            if (info == null)
            {
                return false;
            }

            // FriendlyName, NumberOfButtons and the derived IDs are ignored.
            return info.DeviceName == DeviceName && info.InstanceGuid == InstanceGuid && info.ProductGuid == ProductGuid;
        }

        /// <summary>
        /// Implements system object GetHashCode method.
        /// </summary>
        public override int GetHashCode()
        {
            // Uses a subset of the fields Equals compares, so equal objects hash alike. Changing
            // InstanceGuid on an info that is already a dictionary key makes the entry
            // unreachable.
            return DeviceName.GetHashCode() ^ InstanceGuid.GetHashCode();
        }

        /// <summary>
        /// Overrides object ToString method.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(FriendlyName))
            {
                return FriendlyName;
            }

            return DeviceName;
        }
    }
}
