/*
 * Forwards repeated native data callbacks to one managed handler; HandleData is the
 * native-compatible delegate to hand to native code.
 */
using System;

namespace Tobii.EyeTracking.IO.Glue
{
    internal class DataCallbackHandlerTrampoline : CallbackTrampoline
    {
        private readonly MessagePasserWrapper.CallbackHandler _dataHandler;
        private readonly object _dataUserData;

        public CoreExternals.CallbackHandler HandleData { get; set; }

        internal DataCallbackHandlerTrampoline(MessagePasserWrapper owner, MessagePasserWrapper.CallbackHandler dataHandler, object dataUserData)
            :base(owner)
        {
            _dataHandler = dataHandler;
            _dataUserData = dataUserData;
            HandleData = HandleDataCallback;
        }

        /// <summary>
        /// The native userData pointer is ignored and the managed object given at construction is
        /// passed instead. No Dispose follows, so the trampoline stays registered across calls.
        /// </summary>
        protected void HandleDataCallback(int opcode, uint errorCode, IntPtr param, IntPtr userData)
        {
            HandleCallback(_dataHandler, opcode, errorCode, param, _dataUserData);
        }
    }
}
