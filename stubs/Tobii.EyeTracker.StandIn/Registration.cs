// Stands in for the native tetio library: a data or error handler added to a message passer.
using System;

namespace Tobii.EyeTracker.StandIn
{
    internal sealed class Registration
    {
        public Connection Owner;
        public int Opcode;
        public Tetio.CallbackHandler DataHandler;
        public Tetio.tobii_sdk_error_handler_t ErrorHandler;
        public IntPtr UserData;
    }
}
