// Stands in for Managed DirectX DirectInput's InputLostException (access to the device was lost).
using System;

namespace Microsoft.DirectX.DirectInput
{
    public class InputLostException : Exception
    {
        public InputLostException()
            : base("Access to the input device has been lost.")
        {
        }
    }
}
