using System;
using System.Globalization;

namespace Tobii.QuavaRia.PlatformServices.Usb
{
    /// <summary>
    /// Describes a USB device by its vendor and product identifiers.
    /// </summary>
    public class UsbDeviceInfo
    {
        public UsbDeviceInfo(string deviceName, string vendorId, string productId, UsbDeviceType deviceType)
        {
            DeviceName = deviceName ?? string.Empty;
            VendorId = vendorId;
            ProductId = productId;
            DeviceType = deviceType;
        }

        public string DeviceName { get; private set; }

        public string VendorId { get; private set; }

        public string ProductId { get; private set; }

        public UsbDeviceType DeviceType { get; private set; }

        /// <summary>
        /// Tells whether the device has the given vendor and product identifiers; a device whose
        /// identifiers are not known matches none.
        /// </summary>
        public bool Matches(string vendorId, string productId)
        {
            return !string.IsNullOrEmpty(VendorId) && !string.IsNullOrEmpty(ProductId)
                && string.Equals(VendorId, vendorId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(ProductId, productId, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} (VID {1}, PID {2})", DeviceName, VendorId, ProductId);
        }
    }
}
