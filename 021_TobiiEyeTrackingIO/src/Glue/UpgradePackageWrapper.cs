/*
 * Parses an upgrade package byte array into a native package handle and reports the array's size
 * to the garbage collector as memory pressure for as long as the handle is alive.
 */
using System;
using System.Runtime.InteropServices;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO.Glue
{
    internal class UpgradePackageWrapper : IDisposable
    {
        public UpgradePackageWrapper(byte[] packageData)
        {
            ThrowIf.ArgumentIsNull(packageData, "packageData");
            _numberOfBytes = packageData.LongLength;
            // Pinning stops the garbage collector from moving the array while native parses from
            // its address; the pin is released right after the call, before any error is thrown.
            GCHandle pinnedPackageData = GCHandle.Alloc(packageData, GCHandleType.Pinned);
            var error = IntPtr.Zero;
            _package = CoreExternals.tobii_sdk_upgrade_package_parse(pinnedPackageData.AddrOfPinnedObject(),
                                                                     (uint)packageData.Length,
                                                                     1,
                                                                     ref error);
            pinnedPackageData.Free();
            // Pressure is added only when a package was produced, and Dispose removes the same
            // byte count, e.g. a 1,048,576-byte array adds and later removes 1,048,576.
            if (_package != IntPtr.Zero)
            {
                GC.AddMemoryPressure(_numberOfBytes);
            }
            EyeTrackerException.ThrowOnError(error);
        }

        ~UpgradePackageWrapper()
        {
            Dispose(false);
        }

        internal HandleRef RawUpgradePackage
        {
            get
            {
                return new HandleRef(this, _package);
            }
        }

        protected void Dispose(bool disposing)
        {
            if (_package != IntPtr.Zero)
            {
                GC.RemoveMemoryPressure(_numberOfBytes);
                CoreExternals.tobii_sdk_upgrade_package_destroy(_package);
                _package = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private IntPtr _package;
        private long _numberOfBytes;
    }
}
