/*
 * Owns a native callback connection pointer and destroys it once, on Dispose or finalization,
 * zeroing the field so later calls do nothing.
 */
using System;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO.Glue
{
    internal class DataHandlerConnection : IDisposable
    {
        public DataHandlerConnection(IntPtr nativeConnection)
        {
            _nativeConnection = nativeConnection;
        }

        ~DataHandlerConnection()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The zero check makes repeated disposal harmless.
            if (_nativeConnection != IntPtr.Zero)
            {
                CoreExternals.tobii_sdk_callback_connection_destroy(_nativeConnection);
                _nativeConnection = IntPtr.Zero;
            }
        }

        private IntPtr _nativeConnection;
    }
}
