/*
 * Owns a native factory info handle that describes how to reach an eye tracker, either adopted
 * from a pointer or built for a networked tracker from a host and two ports. ToString asks native
 * for a text representation, copies it and frees the native string. RawFactoryInfo exposes the
 * handle for other native calls and throws once Dispose has released it.
 */
using System;
using System.Runtime.InteropServices;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO.Glue
{
    /// <summary>
    /// C#-wrapper for the C-API tobii_sdk_factory_info
    /// </summary>
    public class FactoryInfoWrapper : IDisposable
    {
        /// <summary>
        /// The pointer is adopted without cloning, so this wrapper destroys it on Dispose; no null
        /// check is made here.
        /// </summary>
        public FactoryInfoWrapper(IntPtr factoryInfo)
        {
            _factory_info = factoryInfo;
        }

        ~FactoryInfoWrapper()
        {
            Dispose(false);
        }

        /// <summary>
        /// Creates a factory info representing a networked eye tracker (connected via TCP/IP).
        /// </summary>
        public static FactoryInfoWrapper CreateForNetworkedEyeTracker(string ipAddressOrHostName, int serverPort, int synchronizationPort)
        {
            var error = IntPtr.Zero;
            // The ports are cast to UInt32 without a range check, so a negative value wraps, for
            // example -1 becomes 4294967295.
            var rawPtr = CoreExternals.tobii_sdk_factory_info_create_for_networked_eyetracker(ipAddressOrHostName, (UInt32)serverPort, (UInt32)synchronizationPort, ref error);
            EyeTrackerException.ThrowOnError(error);
            return new FactoryInfoWrapper(rawPtr);
        }

        public override string ToString()
        {
            ThrowIfDisposed();

            var error = IntPtr.Zero;
            var o = CoreExternals.tobii_sdk_factory_info_get_representation(RawFactoryInfo, ref error);
            EyeTrackerException.ThrowOnError(error);

            // The text is copied into a managed string before tobii_sdk_free_string releases the
            // native buffer.
            string retVal = Marshal.PtrToStringAnsi(o);

            CoreExternals.tobii_sdk_free_string(o);
            return retVal;
        }

        /// <summary>
        /// Gets the raw C-reference for the factory info object. Throws if it has been disposed.
        /// </summary>
        public HandleRef RawFactoryInfo
        {
            get
            {
                ThrowIfDisposed();
                return new HandleRef(this, _factory_info);
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_factory_info != IntPtr.Zero)
            {
                CoreExternals.tobii_sdk_factory_info_destroy(_factory_info);
                // Zeroing after destroy makes later Dispose calls no-ops and makes ToString and
                // RawFactoryInfo throw.
                _factory_info = IntPtr.Zero;
            }
        }

        private void ThrowIfDisposed()
        {
            if (_factory_info == IntPtr.Zero)
            {
                throw new ObjectDisposedException("FactoryInfo");
            }
        }

        private IntPtr _factory_info;
    }
}
