/*
 * Wraps a native sync manager, built from a clock, factory info and main loop, that converts
 * timestamps between a remote clock and the local one and reports sync state. The constructor
 * stores two native callbacks in fields, creates the native object and checks the returned error
 * code. Native status and error callbacks are raised again as the two events, whose subscriptions
 * are synchronized. Each conversion and state query checks the pointer first and throws once
 * Dispose or the finalizer has destroyed the native object and zeroed the pointer.
 */
namespace Tobii.EyeTracking.IO.Glue
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    internal class SyncManagerWrapper : IDisposable
    {
        public delegate void SyncStateChangedHandler(SyncStateWrapper state);

        private EventHandler _internalSyncManagerError;
        private SyncStateChangedHandler _internalSyncStateChanged;

        private IntPtr _syncManagerPtr;
        /// <summary>
        /// Held in fields so the delegates stay reachable while native code keeps their function
        /// pointers; a collected delegate would leave the native side calling an invalid callback.
        /// </summary>
        private readonly CoreExternals.tobii_sdk_sync_manager_error_handler_t _errorHandler;
        private readonly CoreExternals.tobii_sdk_sync_manager_status_changed_handler_t _statusChangedHandler;

        public event EventHandler InternalSyncManagerError
        {
            // Synchronized accessors lock on the instance, so concurrent add and remove calls
            // cannot lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _internalSyncManagerError += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {_internalSyncManagerError -= value;}
        }

        public event SyncStateChangedHandler InternalSyncStateChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _internalSyncStateChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {_internalSyncStateChanged -= value;}
        }

        public SyncManagerWrapper(ClockWrapper clock, FactoryInfoWrapper factoryInfo, MainLoopWrapper loop)
        {
            // Passed by ref so the native create call can report an error, which is checked right
            // after creation.
            IntPtr errorCodePtr = IntPtr.Zero;

            // Assigned before the create call because both delegates are handed to it.
            _errorHandler = HandleSyncManagerError;
            _statusChangedHandler = HandleSyncStatusChanged;

            _syncManagerPtr = CoreExternals.tobii_sdk_sync_manager_create(
                clock.RawClockHandle,
                factoryInfo.RawFactoryInfo,
                loop.RawMainLoop,
                _errorHandler,
                IntPtr.Zero,
                _statusChangedHandler,
                IntPtr.Zero,
                ref errorCodePtr);
            EyeTrackerException.ThrowOnError(errorCodePtr);
        }

        ~SyncManagerWrapper()
        {
            Dispose(false);
        }

        public HandleRef SyncManagerHandle
        {
            // HandleRef keeps this wrapper reachable during a native call, so the finalizer cannot
            // destroy the pointer while the call is running.
            get { return new HandleRef(this, _syncManagerPtr); }
        }

        public SyncStateWrapper SyncStateWrapper
        {
            get
            {
                ThrowIfDisposed();

                IntPtr errorCode = IntPtr.Zero;
                IntPtr syncStatePtr = CoreExternals.tobii_sdk_sync_manager_get_sync_state(SyncManagerHandle, ref errorCode);
                EyeTrackerException.ThrowOnError(errorCode);
                return new SyncStateWrapper(syncStatePtr, false);
            }
        }

        public long RemoteToLocal(long remoteTime)
        {
            ThrowIfDisposed();

            IntPtr errorCode = IntPtr.Zero;
            long convertedTime = CoreExternals.tobii_sdk_sync_manager_convert_from_remote_to_local(SyncManagerHandle, remoteTime, ref errorCode);
            EyeTrackerException.ThrowOnError(errorCode);

            return convertedTime;
        }

        public long LocalToRemote(long localTime)
        {
            ThrowIfDisposed();

            IntPtr errorCode = IntPtr.Zero;
            long convertedTime = CoreExternals.tobii_sdk_sync_manager_convert_from_local_to_remote(SyncManagerHandle, localTime, ref errorCode);
            EyeTrackerException.ThrowOnError(errorCode);

            return convertedTime;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Zeroing the pointer after destroy makes a second Dispose and the later finalizer do
            // nothing; the disposing flag is unused, so both paths release the native object the
            // same way.
            if (_syncManagerPtr == IntPtr.Zero)
                return;

            CoreExternals.tobii_sdk_sync_manager_destroy(_syncManagerPtr);
            _syncManagerPtr = IntPtr.Zero;
        }

        private void HandleSyncStatusChanged(IntPtr syncState, IntPtr userData)
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a null invocation.
            var handler = _internalSyncStateChanged;
            if (handler != null)
            {
                // A wrapper is built only when someone is subscribed; otherwise the native state
                // pointer is ignored.
                var syncStateWrapper = new SyncStateWrapper(syncState, true);
                handler(syncStateWrapper);
            }
        }

        private void HandleSyncManagerError(CoreExternals.ErrorCode errorCode, IntPtr userData)
        {
            // The native error code and user data are dropped, so subscribers get only the sender
            // and empty args.
            var handler = _internalSyncManagerError;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void ThrowIfDisposed()
        {
            // For example, after Dispose a call to RemoteToLocal(1000) throws here instead of
            // passing a zero pointer to native code.
            if (_syncManagerPtr == IntPtr.Zero)
                throw new ObjectDisposedException("SyncManagerWrapper", "Native sync manager pointer has been released");
        }
    }
}
