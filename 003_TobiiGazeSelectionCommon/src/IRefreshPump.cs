/*
 * Contract for a component that raises Refreshed at a settable interval, reports start and stop,
 * and is disposable.
 */
using System;

namespace Tobii.GazeSelection.Common
{
    public interface IRefreshPump : IDisposable
    {
        event EventHandler<RefreshedEventArgs> Refreshed;

        event EventHandler<StartedEventArgs> Started;

        event EventHandler<StoppedEventArgs> Stopped;

        TimeSpan Interval { get; set; }

        void StartPumping();

        void StopPumping();
    }
}
