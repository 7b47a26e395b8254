/*
 * Carries no data beyond EventArgs; the event itself is the signal.
 */
using System;

namespace Tobii.GazeSelection.Common.Tasks
{
    public class PerformingAbortedEventArgs : EventArgs
    {
        public PerformingAbortedEventArgs()
        {
        }
    }
}
