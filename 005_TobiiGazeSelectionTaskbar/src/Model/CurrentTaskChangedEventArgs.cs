/*
 * Event data carrying a single task name, fixed at construction by its private setter.
 */
using System;

namespace Tobii.GazeSelection.Taskbar.Model
{
    public class CurrentTaskChangedEventArgs : EventArgs
    {
        public CurrentTaskChangedEventArgs(string taskName)
        {
            TaskName = taskName;
        }

        public string TaskName { get; private set; }
    }
}
