using System;

namespace Tobii.GazeSelection.Taskbar.Model
{
    /// <summary>
    /// What a task button does with its task when gaze or the mouse reaches or leaves it; the
    /// actions combine.
    /// </summary>
    [Flags]
    public enum TaskActions
    {
        None = 0,
        Select = 1,
        Unselect = 2,
        Perform = 4
    }
}
