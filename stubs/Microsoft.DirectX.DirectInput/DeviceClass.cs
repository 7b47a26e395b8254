// Stands in for Managed DirectX DirectInput's DeviceClass (the device classes DirectInput enumerates).
namespace Microsoft.DirectX.DirectInput
{
    public enum DeviceClass
    {
        All = 0,
        Other = 1,
        Pointer = 2,
        Keyboard = 3,
        GameControl = 4
    }
}
