/*
 * One-shot bridge for the response to a single native request. HandleResponses is the delegate
 * given to native code, and the first response forwarded through it unregisters the trampoline.
 */
using System;

namespace Tobii.EyeTracking.IO.Glue
{
    internal class ExecuteCallbackHandlerTrampoline : CallbackTrampoline
    {
        private readonly MessagePasserWrapper.CallbackHandler _responseHandler;
        private readonly object _responseUserData;

        public ExecuteCallbackHandlerTrampoline(MessagePasserWrapper owner, MessagePasserWrapper.CallbackHandler responseHandler, object responseUserData)
            :base(owner)
        {
            if (responseHandler == null)
                throw new ArgumentNullException("responseHandler");
            
            _responseUserData = responseUserData;
            _responseHandler = responseHandler;

            HandleResponses = HandleResponseCallback;
        }

        public CoreExternals.CallbackHandler HandleResponses { get; set; }


        protected void HandleResponseCallback(int opcode, uint errorCode, IntPtr param, IntPtr userData)
        {
            HandleCallback(_responseHandler, opcode, errorCode, param, _responseUserData);
            // Dispose runs only after the handler returns, so the trampoline stays registered for
            // the whole forwarded call.
            Dispose();
        }
    }
}
