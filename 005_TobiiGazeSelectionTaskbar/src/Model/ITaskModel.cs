using System;

namespace Tobii.GazeSelection.Taskbar.Model
{
    /// <summary>
    /// One taskbar button's tasks and the gaze enter and leave events that select them.
    /// </summary>
    public interface ITaskModel
    {
        string PrimaryTaskName { get; set; }
        string SecondaryTaskName { get; set; }
        TaskActions PrimaryTaskActions { get; set; }
        TaskActions SecondaryTaskActions { get; set; }
        TaskActions LeaveActions { get; set; }
        bool HasAdditionalTasks { get; set; }

        event EventHandler<CoordinateLeaveEnterEventArgs> CoordinateEnter;
        event EventHandler<CoordinateLeaveEnterEventArgs> CoordinateLeave;
    }
}
