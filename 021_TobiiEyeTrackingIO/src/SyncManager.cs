/*
 * Public sync manager wrapping a native sync manager built from a clock, a factory info and the
 * shared main loop. Native state changes and errors arrive as internal events, are wrapped into a
 * SyncState or empty event args, and are posted to a synchronization context chosen by the
 * threading options, where the public SyncStateChanged and Error events are raised. Time
 * conversions in both directions pass straight through to the wrapper.
 */
using System;
using System.Runtime.CompilerServices;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
    internal class SyncManager : ISyncManager
    {
        public event EventHandler<SyncStateChangedEventArgs> SyncStateChanged;
        public event EventHandler Error;

        internal SyncManager(Clock clock, FactoryInfoWrapper factoryInfoWrapper, EventThreadingOptions threadingOptions)
        {
            ThrowIf.ArgumentIsNull(clock, "clock");
            ThrowIf.ArgumentIsNull(factoryInfoWrapper, "factoryInfoWrapper");

            _clock = clock;
            _syncManagerWrapper = new SyncManagerWrapper(clock.InternalClock, factoryInfoWrapper, MainLoop.Instance.MainLoopWrapper);

            _contextManager = new SynchronizationContextManager(threadingOptions);

            _syncManagerWrapper.InternalSyncStateChanged += HandleInternalSyncStateChanged;
            _syncManagerWrapper.InternalSyncManagerError += HandleInternalSyncManagerError;
        }

        public SyncState CurrentSyncState
        {
            get
            {
                // Each read builds a new SyncState from the wrapper's current state.
                SyncStateWrapper syncState = _syncManagerWrapper.SyncStateWrapper;
                return new SyncState(syncState);
            }
        }

        private void HandleInternalSyncManagerError(object sender, EventArgs e)
        {
            var ctx = _contextManager.GetCurrentContext();
            ctx.Post(obj => OnError(this, EventArgs.Empty), null);
        }

        private void OnError(object sender, EventArgs args)
        {
            // Copying the event to a local before the null check avoids a race with unsubscription
            // between the check and the call.
            var handler = Error;
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        private void HandleInternalSyncStateChanged(SyncStateWrapper state)
        {
            // The SyncState is built before posting, and the posted lambda captures that instance.
            var syncState = new SyncState(state);

            var ctx = _contextManager.GetCurrentContext();
            ctx.Post(obj => OnSyncStateChanged(this, new SyncStateChangedEventArgs(syncState)), null);
        }

        private void OnSyncStateChanged(object sender, SyncStateChangedEventArgs args)
        {
            var handler = SyncStateChanged;
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        public Int64 RemoteToLocal(Int64 remoteTime)
        {
            return _syncManagerWrapper.RemoteToLocal(remoteTime);
        }

        public Int64 LocalToRemote(Int64 localTime)
        {
            return _syncManagerWrapper.LocalToRemote(localTime);
        }

        #region Dispose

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
            // Only an explicit Dispose releases the native wrapper and the context manager; with
            // disposing false nothing is released here.
            if (disposing)
            {
                _syncManagerWrapper.Dispose();
                _contextManager.Dispose();
            }
        }

        #endregion

        private readonly SyncManagerWrapper _syncManagerWrapper;
        private readonly SynchronizationContextManager _contextManager;
        /// <summary>
        /// Holds the clock passed to the constructor, keeping it reachable for as long as this
        /// manager is.
        /// </summary>
        private readonly Clock _clock;
    }
}
