/*
 * Carries no data; it only signals that an overlay task has finished.
 */
using System;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class OverlayTaskCompletedEventArgs : EventArgs
    {
    }
}
