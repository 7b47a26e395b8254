namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// Creates eye tracker and synchronization objects for a discovered eye tracker.
    /// </summary>
    public interface IEyeTrackerFactoryInfo
    {
        /// <summary>
        /// Without threading options this overload uses the default event threading.
        /// </summary>
        IEyeTracker CreateEyeTracker();

        IEyeTracker CreateEyeTracker(EventThreadingOptions threadingOptions);

        /// <summary>
        /// The sync manager keeps the given local clock in step with this tracker's clock.
        /// </summary>
        ISyncManager CreateSyncManager(Clock clock);

        ISyncManager CreateSyncManager(Clock clock, EventThreadingOptions threadingOptions);
    }
}
