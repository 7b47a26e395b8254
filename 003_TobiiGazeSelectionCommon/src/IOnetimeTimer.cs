/*
 * Timer contract with a settable millisecond interval, explicit start and stop, and Elapsed.
 */
using System;

namespace Tobii.GazeSelection.Common
{
    public interface IOnetimeTimer : IDisposable
    {
        double IntervalInMilliseconds { get; set; }

        event EventHandler<ElapsedEventArgs> Elapsed;

        void StartTimer();

        void StopTimer();
    }
}
