// Stands in for Managed DirectX DirectInput's DeviceCaps (the capabilities of a device).
namespace Microsoft.DirectX.DirectInput
{
    public struct DeviceCaps
    {
        internal DeviceCaps(int numberButtons)
            : this()
        {
            NumberButtons = numberButtons;
        }

        public int NumberButtons { get; private set; }
    }
}
