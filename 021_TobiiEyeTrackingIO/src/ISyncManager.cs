using System;

namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// Keeps a local clock synchronized with the clock of an eye tracker.
    /// </summary>
    public interface ISyncManager : IDisposable
    {
        /// <summary>
        /// Gets the current synchronization state.
        /// </summary>
        SyncState CurrentSyncState { get; }

        /// <summary>
        /// Converts a remote (tracker) time to local time.
        /// </summary>
        long RemoteToLocal(long remoteTime);

        /// <summary>
        /// Converts a local time to remote (tracker) time.
        /// </summary>
        long LocalToRemote(long localTime);

        /// <summary>
        /// Raised when the synchronization state changes; the arguments carry the new state.
        /// </summary>
        event EventHandler<SyncStateChangedEventArgs> SyncStateChanged;

        /// <summary>
        /// Raised when synchronization fails.
        /// </summary>
        event EventHandler Error;
    }
}
