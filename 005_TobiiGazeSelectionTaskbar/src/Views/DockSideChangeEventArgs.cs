/*
 * Event data recording a taskbar dock side change as the old and new TaskbarDockSide, both fixed
 * at construction and read-only to handlers.
 */
using System;
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.Taskbar.Views
{
    public class DockSideChangeEventArgs : EventArgs
    {
        public DockSideChangeEventArgs(TaskbarDockSide oldValue, TaskbarDockSide newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
        public TaskbarDockSide OldValue { get; private set; }
        public TaskbarDockSide NewValue { get; private set; }
    }
}
