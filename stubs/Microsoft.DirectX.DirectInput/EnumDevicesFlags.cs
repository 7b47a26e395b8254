// Stands in for Managed DirectX DirectInput's EnumDevicesFlags (filters for device enumeration).
using System;

namespace Microsoft.DirectX.DirectInput
{
    [Flags]
    public enum EnumDevicesFlags
    {
        AllDevices = 0,
        AttachedOnly = 1
    }
}
