/*
 * Carries the mode that a ModeChanged event reports; it is set once, at construction.
 */
using System;

namespace Tobii.GazeSelection.Common.Win8
{
    public class MonitorModeChangedEventArgs : EventArgs
    {
        public MonitorModeChangedEventArgs(MonitorMode mode)
        {
            NewMode = mode;
        }

        public MonitorMode NewMode { get; private set; }
    }
}
