/*
 * Event data naming the task whose area was entered or left and when; both values are fixed at
 * construction.
 */
using System;

namespace Tobii.GazeSelection.Taskbar.Model
{
    public class CoordinateLeaveEnterEventArgs : EventArgs
    {
        public CoordinateLeaveEnterEventArgs(ITaskModel taskModel, DateTime timestamp)
        {
            Timestamp = timestamp;
            TaskModel = taskModel;
        }

        public DateTime Timestamp { get; private set; }
        public ITaskModel TaskModel { get; private set; }
    }
}
