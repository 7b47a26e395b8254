/*
 * Lets observers follow workflow switching and execution through three events and read the current
 * workflow name; CoreStateMachine implements it.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public interface INotifyWorkflowChanged
    {
        event EventHandler<CurrentWorkflowChangingEventArgs> CurrentWorkflowChanging;

        event EventHandler<CurrentWorkflowChangedEventArgs> CurrentWorkflowChanged;

        event EventHandler<WorkflowExecutedEventArgs> WorkflowExecuted;

        string CurrentWorkflowName { get; }
    }
}
