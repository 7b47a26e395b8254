using System;
using System.Collections.Generic;

namespace Tobii.GazeSelection.Taskbar.Model
{
    /// <summary>
    /// The taskbar's view of the program: which tasks exist, which one is current, and running it.
    /// </summary>
    public interface ITaskbarModel
    {
        event EventHandler<CurrentTaskChangedEventArgs> CurrentTaskChanged;
        event EventHandler<ShowAdditionalTasksEventArgs> ShowAdditionalTasksTriggered;

        bool IsEnabled { get; }
        string IdleWorkflowName { get; }
        IEnumerable<string> AvailableTasks { get; }

        bool IsGazeDisabled();
        void TemporarilyDisableGaze();
        void SetCurrentTask(string taskName);
        void RunCurrentTask();
        void SetTaskModels(IEnumerable<TaskModel> taskModels);
    }
}
