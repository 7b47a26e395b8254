/*
 * Base for objects that sit between native callbacks and managed CallbackHandler delegates. It
 * registers itself with the MessagePasserWrapper on construction and unregisters on Dispose.
 * HandleCallback wraps the raw parameter pointer in a ParamStackWrapper before calling the
 * handler.
 */
using System;

namespace Tobii.EyeTracking.IO.Glue
{
    internal class CallbackTrampoline : IDisposable
    {
        private readonly MessagePasserWrapper _messagePasser;

        internal CallbackTrampoline(MessagePasserWrapper messagePasser)
        {
            _messagePasser = messagePasser;
            _messagePasser.RegisterCallbackHandler(this);
        }

        public void HandleCallback(MessagePasserWrapper.CallbackHandler handler, int opcode, uint errorCode, IntPtr param, object userData)
        {
            handler(opcode, errorCode, new ParamStackWrapper(param), userData);
        }

        #region IDisposable implementation

        public void Dispose()
        {
            _messagePasser.UnregisterCallbackHandler(this);
        }

        #endregion
        
        
    }
}
