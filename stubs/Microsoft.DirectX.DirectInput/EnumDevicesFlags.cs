// Stands in for Managed DirectX DirectInput's EnumDevicesFlags (filters for device enumeration).
using System;

namespace Microsoft.DirectX.DirectInput
{
    [Flags]
    public enum EnumDevicesFlags
    {
        AttachedOnly = 1
    }
}
