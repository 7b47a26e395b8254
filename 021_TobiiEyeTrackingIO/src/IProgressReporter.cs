using System;

namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// Reports the progress of an upgrade.
    /// </summary>
    public interface IProgressReporter
    {
        /// <summary>
        /// Raised once when the upgrade finishes.
        /// </summary>
        event EventHandler<UpgradeCompletedEventArgs> UpgradeCompleted;

        event EventHandler<ProgressEventArgs> UpgradeProgress;

        event EventHandler<CanCancelEventArgs> CanCancelChanged;

        /// <summary>
        /// Gets whether the upgrade can be cancelled.
        /// </summary>
        bool CanCancel { get; }

        /// <summary>
        /// Gets the current progress.
        /// </summary>
        UpgradeProgress Progress { get; }

        /// <summary>
        /// Requests cancellation; the result reports whether the request was accepted, which
        /// depends on CanCancel.
        /// </summary>
        bool Cancel();
    }
}
