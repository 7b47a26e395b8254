/*
 * Exposes a native clock synchronization state, namely its status, error approximation and the
 * sync points in use, each read through a native getter whose error pointer is turned into an
 * exception. The constructor either clones the given state or takes over the pointer itself. In
 * both cases this wrapper destroys what it holds on Dispose or finalization, after which every
 * member throws ObjectDisposedException.
 */
using System;
using System.Runtime.InteropServices;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO.Glue
{
    internal class SyncStateWrapper : IDisposable
    {
        public SyncStateWrapper(IntPtr syncState, bool clone)
        {
            if (syncState == IntPtr.Zero)
            {
                throw new ArgumentException("syncState cannot be null", "syncState");
            }

            // With clone true the wrapper owns an independent copy and the caller keeps its own
            // pointer; with clone false the caller's pointer becomes owned here and is destroyed
            // by this wrapper.
            if (clone)
            {
                var error = IntPtr.Zero;
                _nativeSyncState = CoreExternals.tobii_sdk_sync_state_clone(syncState, ref error);
                EyeTrackerException.ThrowOnError(error);
            }
            else
            {
                _nativeSyncState = syncState;
            }
        }

        ~SyncStateWrapper()
        {
            Dispose(false);
        }

        public HandleRef InternalSyncState
        {
            get
            {
                ThrowIfDisposed();

                // HandleRef keeps this wrapper reachable during the native calls that use it, so
                // the finalizer cannot destroy the state mid-call.
                return new HandleRef(this, _nativeSyncState);
            }
        }

        public uint NumberOfPointsInUse
        {
            get
            {
                ThrowIfDisposed();

                var error = IntPtr.Zero;

                var retVal = CoreExternals.tobii_sdk_sync_state_get_number_of_points_in_use(InternalSyncState, ref error);
                EyeTrackerException.ThrowOnError(error);

                return retVal;
            }
        }

        public SyncStatus SyncStatus
        {
            get
            {
                ThrowIfDisposed();

                var error = IntPtr.Zero;

                CoreExternals.SyncStateFlag stateFlag = CoreExternals.tobii_sdk_sync_state_get_sync_state_flag(InternalSyncState, ref error);
                EyeTrackerException.ThrowOnError(error);

                return ConvertToSyncStatus(stateFlag);
            }
        }

        public Int64 ErrorApproximation
        {
            get
            {
                ThrowIfDisposed();

                var error = IntPtr.Zero;

                Int64 retVal = CoreExternals.tobii_sdk_sync_state_get_error_approximation(InternalSyncState, ref error);
                EyeTrackerException.ThrowOnError(error);

                return retVal;
            }
        }

        /// <summary>
        /// Maps the three native flags one to one; any other value throws
        /// ArgumentOutOfRangeException rather than picking a status.
        /// </summary>
        private static SyncStatus ConvertToSyncStatus(CoreExternals.SyncStateFlag stateFlag)
        {
            switch (stateFlag)
            {
                case CoreExternals.SyncStateFlag.TOBII_SDK_SYNC_STATUS_UNSYNCHRONIZED:
                    return SyncStatus.Unsynchronized;
                case CoreExternals.SyncStateFlag.TOBII_SDK_SYNC_STATUS_STABILIZING:
                    return SyncStatus.Stabilizing;
                case CoreExternals.SyncStateFlag.TOBII_SDK_SYNC_STATUS_SYNCHRONIZED:
                    return SyncStatus.Synchronized;
                default:
                    throw new ArgumentOutOfRangeException("stateFlag");
            }
        }

        /// <summary>
        /// Reads one sync point as remote time, local time and weight; the index goes to native
        /// unchanged, and a native error becomes an exception.
        /// </summary>
        public SyncPoint GetSyncPoint(UInt32 index)
        {
            ThrowIfDisposed();

            Int64 remoteTime;
            Int64 localTime;
            Int64 weight;
            var error = IntPtr.Zero;

            CoreExternals.tobii_sdk_sync_state_get_point_in_use(InternalSyncState, index, out remoteTime, out localTime, out weight, ref error);
            EyeTrackerException.ThrowOnError(error);

            return new SyncPoint(remoteTime, localTime, weight);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void ThrowIfDisposed()
        {
            if (_nativeSyncState == IntPtr.Zero)
            {
                throw new ObjectDisposedException("SyncStateWrapper", "Internal SyncState pointer has been deleted.");
            }
        }

        private void Dispose(bool disposing)
        {
            // Zeroing after destroy turns repeated disposal into a no-op.
            if (_nativeSyncState != IntPtr.Zero)
            {
                CoreExternals.tobii_sdk_sync_state_destroy(_nativeSyncState);
                _nativeSyncState = IntPtr.Zero;
            }
        }

        private IntPtr _nativeSyncState;
    }
}
