/*
 * Event args for the three workflow events raised by CoreStateMachine: the old and new names
 * before a switch, the new name after it, and the executed workflow's name.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public class CurrentWorkflowChangingEventArgs : EventArgs
    {
        public CurrentWorkflowChangingEventArgs(string oldWorkflowName, string newWorkflowName)
        {
            // OldWorkflowName is an empty string when no workflow was set before.
            this.OldWorkflowName = oldWorkflowName;
            this.NewWorkflowName = newWorkflowName;
        }

        public string OldWorkflowName { get; private set; }

        public string NewWorkflowName { get; private set; }
    }

    public class CurrentWorkflowChangedEventArgs : EventArgs
    {
        public CurrentWorkflowChangedEventArgs(string workflowName)
        {
            // CoreStateMachine passes the name of the workflow it has just installed.
            this.WorkflowName = workflowName;
        }

        public string WorkflowName { get; private set; }
    }

    public class WorkflowExecutedEventArgs : EventArgs
    {
        public WorkflowExecutedEventArgs(string executedWorkflow)
        {
            this.ExecutedWorkflow = executedWorkflow;
        }

        public string ExecutedWorkflow { get; private set; }
    }
}
