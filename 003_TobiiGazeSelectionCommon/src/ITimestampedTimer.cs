using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Threading;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// Interface of a timer that gives you the time of when event was triggered. This could be used instead
    /// of the .net ones as they don't provide this type of information with their events.
    /// </summary>
    public interface ITimestampedTimer
    {
        /// <summary>
        /// Gets or sets the time between timer events.
        /// </summary>
        TimeSpan Interval { get; set; }

        /// <summary>
        /// Exposed event that let user subscriber to the event.
        /// </summary>
        event EventHandler<TimerTickEventArgs> Elapsed;

        /// <summary>
        /// Start the timer.
        /// </summary>
        void StartTimer();

        /// <summary>
        /// Stops the timer.
        /// </summary>
        void StopTimer();
    }
}
