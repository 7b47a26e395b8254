// Stands in for Managed DirectX DirectInput's JoystickState: a snapshot of a game controller's buttons.
namespace Microsoft.DirectX.DirectInput
{
    public struct JoystickState
    {
        private readonly byte[] _buttons;

        internal JoystickState(byte[] buttons)
        {
            _buttons = buttons;
        }

        public byte[] GetButtons()
        {
            return (byte[])(_buttons ?? new byte[0]).Clone();
        }
    }
}
