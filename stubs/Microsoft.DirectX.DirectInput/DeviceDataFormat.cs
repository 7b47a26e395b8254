// Stands in for Managed DirectX DirectInput's DeviceDataFormat (the predefined data formats).
namespace Microsoft.DirectX.DirectInput
{
    public enum DeviceDataFormat
    {
        Joystick = 2
    }
}
