/*
 * Event data that carries a task name, set once at construction and read-only to others.
 */
using System;

namespace Tobii.GazeSelection.Taskbar.Model
{
    public class ShowAdditionalTasksEventArgs : EventArgs
    {
        public ShowAdditionalTasksEventArgs(string taskName)
        {
            TaskName = taskName;
        }

        public string TaskName { get; private set; }
    }
}
