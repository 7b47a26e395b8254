// Stands in for Managed DirectX DirectInput's DeviceInstance: the description of one enumerated device.
using System;

namespace Microsoft.DirectX.DirectInput
{
    public struct DeviceInstance
    {
        public Guid InstanceGuid { get; set; }

        public Guid ProductGuid { get; set; }

        public string ProductName { get; set; }

        public DeviceClass DeviceClass { get; set; }

        public short UsagePage { get; set; }

        public short Usage { get; set; }
    }
}
