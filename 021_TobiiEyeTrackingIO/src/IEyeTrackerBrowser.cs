using System;

namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// Discovers eye trackers that are available.
    /// </summary>
    public interface IEyeTrackerBrowser
    {
        /// <summary>
        /// Raised when browsing discovers a new eye tracker.
        /// </summary>
        event EventHandler<EyeTrackerInfoEventArgs> EyeTrackerFound;

        event EventHandler<EyeTrackerInfoEventArgs> EyeTrackerUpdated;

        event EventHandler<EyeTrackerInfoEventArgs> EyeTrackerRemoved;

        /// <summary>
        /// Gets whether browsing has been started.
        /// </summary>
        bool IsStarted { get; }

        /// <summary>
        /// Begins raising the found, updated and removed events; IsStarted reports whether browsing
        /// is running.
        /// </summary>
        void StartBrowsing();

        void StopBrowsing();
    }
}
