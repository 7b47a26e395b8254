/*
 * Wraps a native clock handle, created either from the native default clock or from a managed
 * IClock that the native side calls back into for time and resolution. Both constructors receive
 * the handle from a native create call and turn a set error pointer into an exception through
 * EyeTrackerException. GetTime, GetResolution and RawClockHandle refuse to run once the handle is
 * zero, which Dispose or the finalizer sets after destroying it.
 */
using System;
using System.Runtime.InteropServices;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO.Glue
{
    /// <summary>
    ///  C# wrapper for the native clock
    /// </summary>
    /// <remarks>
    ///  This class is NOT thread safe.
    /// </remarks>
    internal class ClockWrapper : IDisposable
    {
        /// <summary>
        /// Native handle owned by this instance; zero means released, which is exactly what
        /// ThrowIfDisposed checks.
        /// </summary>
        private IntPtr _clockPtr;

        // we have to keep the delegates around as long as core needs them
        private readonly IClock _externalClock;
        private readonly CoreExternals.tobii_sdk_clock_get_time_fn_t _timeFunction;
        private readonly CoreExternals.tobii_sdk_clock_get_resolution_fn_t _resolutionFunction;

        /// <summary>
        /// Clock using the default native clock
        /// </summary>
        public ClockWrapper()
        {
            var error = IntPtr.Zero;
            _clockPtr = CoreExternals.tobii_sdk_clock_get_default(ref error);
            EyeTrackerException.ThrowOnError(error);
        }

        /// <summary>
        /// Create an external clock with an external IClock instance
        /// </summary>
        public ClockWrapper(IClock externalClock)
        {
            if (externalClock == null)
            {
                throw new ArgumentNullException("externalClock");
            }
            _externalClock = externalClock;
            // Storing the method groups in delegate fields keeps them reachable for as long as the
            // native clock may still invoke them.
            _timeFunction = GetExternalTime;
            _resolutionFunction = GetExternalResolution;

            var error = IntPtr.Zero;
            _clockPtr = CoreExternals.tobii_sdk_clock_create_user_defined(_timeFunction, _resolutionFunction, null, IntPtr.Zero, ref error);
            EyeTrackerException.ThrowOnError(error);
        }

        ~ClockWrapper()
        {
            Dispose(false);
        }

        internal HandleRef RawClockHandle
        {
            get
            {
                ThrowIfDisposed();
                // HandleRef keeps this wrapper reachable until the native call that receives it
                // returns, so the finalizer cannot destroy the clock in the middle of a call.
                return new HandleRef(this, _clockPtr);
            }
        }

        public Int64 GetTime()
        {
            ThrowIfDisposed();

            var error = IntPtr.Zero;
            var retVal = CoreExternals.tobii_sdk_clock_get_time(RawClockHandle, ref error);
            EyeTrackerException.ThrowOnError(error);
            return retVal;
        }

        public Int64 GetResolution()
        {
            ThrowIfDisposed();

            var error = IntPtr.Zero;
            var retVal = CoreExternals.tobii_sdk_clock_get_resolution(RawClockHandle, ref error);
            EyeTrackerException.ThrowOnError(error);
            return retVal;
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose pattern
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Zeroing the pointer after destroying it makes a second Dispose, or the finalizer
            // after an explicit Dispose, a no-op.
            if (_clockPtr != IntPtr.Zero)
            {
                CoreExternals.tobii_sdk_clock_destroy(_clockPtr);
                _clockPtr = IntPtr.Zero;
            }
        }

        private void ThrowIfDisposed()
        {
            if (_clockPtr == IntPtr.Zero)
            {
                throw new ObjectDisposedException("ClockWrapper", "Native clock pointer has been released");
            }
        }

        #endregion

        /// <summary>
        /// Callback invoked by the native clock; userData and error are ignored and the value comes
        /// straight from the IClock.
        /// </summary>
        private Int64 GetExternalTime(IntPtr userData, ref IntPtr error)
        {
            return _externalClock.Time;
        }

        private Int64 GetExternalResolution(IntPtr userData, ref IntPtr error)
        {
            return _externalClock.Resolution;
        }
    }
}
