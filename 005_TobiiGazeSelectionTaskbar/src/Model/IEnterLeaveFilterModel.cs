using System;

namespace Tobii.GazeSelection.Taskbar.Model
{
    /// <summary>
    /// Filters the raw enter and leave events of the registered task buttons into task events.
    /// </summary>
    public interface IEnterLeaveFilterModel
    {
        event EventHandler<CoordinateLeaveEnterEventArgs> TaskEnter;
        event EventHandler<CoordinateLeaveEnterEventArgs> TaskLeave;
    }
}
