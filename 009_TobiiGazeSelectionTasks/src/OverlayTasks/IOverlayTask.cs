/*
 * Declares a task that is started with PerformTask and stopped with CancelTask, and that reports
 * its completion or abort through two events.
 */
using System;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public interface IOverlayTask
    {
        event EventHandler<OverlayTaskCompletedEventArgs> OverlayTaskCompleted;
        event EventHandler<OverlayTaskAbortedEventArgs> OverlayTaskAborted;

        void PerformTask();

        void CancelTask();
    }
}
