/*
 * Carries no data; it only signals that an overlay task was aborted.
 */
using System;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class OverlayTaskAbortedEventArgs : EventArgs
    {
    }
}
