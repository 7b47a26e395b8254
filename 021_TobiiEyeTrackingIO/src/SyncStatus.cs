namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// The overall stability of a clock synchronization.
    /// </summary>
    public enum SyncStatus
    {
        /// <summary>
        /// Values are numbered explicitly, so they must stay equal to the status codes from the
        /// native layer.
        /// </summary>
        Unsynchronized = 0,
        Stabilizing = 1,
        Synchronized = 2,
    }
}
