using System;
using System.Globalization;

namespace ZalreRia.SharedComponents.IO.Usb
{
    /// <summary>
    /// A USB device by its vendor id and physical (product) id, both four hex digits, and its
    /// name. Two infos are equal when both ids match, ignoring case; an info without ids (null)
    /// matches by name.
    /// </summary>
    public class UsbDeviceInfo
    {
        public UsbDeviceInfo(string deviceName, string vendorId, string physicalId, UsbDeviceType deviceType)
        {
            DeviceName = deviceName ?? string.Empty;
            VendorId = vendorId;
            PhysicalId = physicalId;
            DeviceType = deviceType;
        }

        public string DeviceName { get; private set; }

        public string VendorId { get; private set; }

        public string PhysicalId { get; private set; }

        public UsbDeviceType DeviceType { get; private set; }

        public bool Matches(string vendorId, string physicalId)
        {
            return !string.IsNullOrEmpty(VendorId) && !string.IsNullOrEmpty(PhysicalId) &&
                   string.Equals(VendorId, vendorId, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(PhysicalId, physicalId, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            var other = obj as UsbDeviceInfo;
            if (other == null)
            {
                return false;
            }

            return !string.IsNullOrEmpty(VendorId) || !string.IsNullOrEmpty(PhysicalId)
                ? Matches(other.VendorId, other.PhysicalId)
                : string.Equals(DeviceName, other.DeviceName, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return ((VendorId ?? string.Empty).ToUpperInvariant() + (PhysicalId ?? string.Empty).ToUpperInvariant()).GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} (VID {1}, PID {2}, {3})", DeviceName, VendorId, PhysicalId, DeviceType);
        }
    }
}
