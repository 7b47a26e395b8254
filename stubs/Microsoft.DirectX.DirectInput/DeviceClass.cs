// Stands in for Managed DirectX DirectInput's DeviceClass (the device classes DirectInput enumerates).
namespace Microsoft.DirectX.DirectInput
{
    public enum DeviceClass
    {
        GameControl = 4
    }
}
