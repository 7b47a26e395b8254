/*
 * Holds the names and action flags for a task's primary, secondary and mouse variants, plus the
 * actions to run on leave. It raises enter and leave events only when a caller invokes the trigger
 * methods. Each event passes this instance both as sender and as the args' TaskModel.
 */
using System;

namespace Tobii.GazeSelection.Taskbar.Model
{
    public class TaskModel : ITaskModel
    {
        public TaskModel(string primaryTaskName, TaskActions primaryTaskActions, string secondaryTaskName, TaskActions secondaryTaskActions, string mouseTaskName, TaskActions mouseTaskActions, TaskActions leaveActions)
        {
            PrimaryTaskName = primaryTaskName;
            SecondaryTaskName = secondaryTaskName;
            MouseTaskName = mouseTaskName;
            PrimaryTaskActions = primaryTaskActions;
            SecondaryTaskActions = secondaryTaskActions;
            MouseTaskActions = mouseTaskActions;
            LeaveActions = leaveActions;
        }

        public string PrimaryTaskName { get; set; }
        public string SecondaryTaskName { get; set; }
        public string MouseTaskName { get; set; }

        public TaskActions PrimaryTaskActions { get; set; }
        public TaskActions SecondaryTaskActions { get; set; }
        public TaskActions MouseTaskActions { get; set; }

        public TaskActions LeaveActions { get; set; }

        /// <summary>
        /// The constructor does not set this, so it stays false unless a caller sets it; tertiary
        /// selection in TaskSelectionModel requires it to be true.
        /// </summary>
        public bool HasAdditionalTasks { get; set; }

        public event EventHandler<CoordinateLeaveEnterEventArgs> CoordinateEnter;
        public event EventHandler<CoordinateLeaveEnterEventArgs> CoordinateLeave;

        public void TriggerTaskEnterEvent(DateTime timestamp)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot turn the call into a null invocation.
            var handler = CoordinateEnter;
            if (handler != null)
            {
                handler.Invoke(this, new CoordinateLeaveEnterEventArgs(this, timestamp));
            }
        }

        public void TriggerTaskLeaveEvent(DateTime timestamp)
        {
            // Same local-copy pattern as the enter trigger, for the same reason.
            var handler = CoordinateLeave;
            if (handler != null)
            {
                handler(this, new CoordinateLeaveEnterEventArgs(this, timestamp));
            }
        }
    }
}
