/*
 * Event data carrying a single task id, set once at construction and read-only for handlers.
 */
using System;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class AdditionalTasksShownEventArgs : EventArgs
    {
        public AdditionalTasksShownEventArgs(string taskId)
        {
            TaskId = taskId;
        }

        public string TaskId { get; private set; }
    }
}
