/*
 * Runs one workflow at a time as an event-driven state machine. TrySetWorkflow swaps in a workflow
 * unless the current state forbids cutoff, and ExecuteWorkflow makes the start state current and
 * runs it. From then on, the transitions of the current state move the machine forward. While a
 * state is current, the machine keeps one handler per state attached to each of that state's
 * transitions. Changing CurrentState detaches the old state's handlers and attaches the new ones,
 * under a lock shared with the transition handler.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;
    using System.Collections.Generic;

    public class CoreStateMachine : INotifyWorkflowChanged
    {
        /// <summary>
        /// Keeps the exact delegate attached to each state's transitions so the same instance can
        /// be removed later; a lambda rebuilt at unsubscribe time would not compare equal and would
        /// stay attached.
        /// </summary>
        private readonly Dictionary<IState, EventHandler<TransitionTriggeredEventArgs>> _transitionTriggerHandlers =
            new Dictionary<IState, EventHandler<TransitionTriggeredEventArgs>>();

        /// <summary>
        /// Serialises state changes. Monitor locks are re-entrant, so the setter can take this lock
        /// again while TransitionTriggeredHandler already holds it.
        /// </summary>
        private readonly object _currentStateLock = new object();

        private IState _currentState;
        private IWorkflow _currentWorkflow;
        /// <summary>
        /// Lets ExecuteWorkflow run a workflow at most once until TrySetWorkflow installs a
        /// workflow again.
        /// </summary>
        private bool _workflowExecuted;

        public event EventHandler<CurrentWorkflowChangingEventArgs> CurrentWorkflowChanging;
        public event EventHandler<CurrentWorkflowChangedEventArgs> CurrentWorkflowChanged;
        public event EventHandler<WorkflowExecutedEventArgs> WorkflowExecuted;

        public string CurrentWorkflowName
        {
            get { return this._currentWorkflow == null ? "null" : this._currentWorkflow.Name; }
        }

        public IState CurrentState
        {
            get
            {
                return this._currentState;
            }

            private set
            {
                // Detaching happens before the swap so the old state's handlers are found under
                // the old key; assigning null only detaches.
                lock (this._currentStateLock)
                {
                    this.UnsubscribeTransitions(this.CurrentState);
                    this._currentState = value;
                    this.SubscribeTransitions(value);
                }
            }
        }

        /// <summary>
        /// Returns false without changing anything when the current state has AllowsCutoff false;
        /// with no current state the switch always proceeds.
        /// </summary>
        public bool TrySetWorkflow(IWorkflow workflow)
        {
            if (workflow == null)
            {
                throw new ArgumentNullException("workflow");
            }
            else if (this.CurrentState != null && this.CurrentState.AllowsCutoff == false)
            {
                return false;
            }
            else
            {
                // Changing is raised before the swap with the previous name, or an empty string if
                // none was set, while Changed reports the name after it.
                string oldWorkflowName = this._currentWorkflow == null ? string.Empty : this._currentWorkflow.Name;
                this.OnCurrentWorkflowChanging(new CurrentWorkflowChangingEventArgs(oldWorkflowName, workflow.Name));
                this._currentWorkflow = workflow;
                this.OnCurrentWorkflowChanged(new CurrentWorkflowChangedEventArgs(this.CurrentWorkflowName));
                this._workflowExecuted = false;
                // Clearing the state detaches the old workflow's transitions, so its triggers can
                // no longer move the machine.
                this.CurrentState = null;
                return true;
            }
        }

        /// <summary>
        /// Needs a workflow installed by TrySetWorkflow first; repeated calls do nothing until a
        /// new workflow is set.
        /// </summary>
        public void ExecuteWorkflow()
        {
            if (this._workflowExecuted == false)
            {
                // The start state becomes current before Run, so transitions fired while the start
                // state is being entered are already subscribed and handled.
                this.CurrentState = this._currentWorkflow.StartState;
                this._currentWorkflow.Run();
                this._workflowExecuted = true;
                this.OnWorkflowExecuted(new WorkflowExecutedEventArgs(this.CurrentWorkflowName));
            }
        }

        protected virtual void OnCurrentWorkflowChanged(CurrentWorkflowChangedEventArgs e)
        {
            var handler = this.CurrentWorkflowChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected void OnCurrentWorkflowChanging(CurrentWorkflowChangingEventArgs e)
        {
            var handler = this.CurrentWorkflowChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected void OnWorkflowExecuted(WorkflowExecutedEventArgs e)
        {
            var handler = this.WorkflowExecuted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void SubscribeTransitions(IState state)
        {
            if (state == null) return;

            // The lambda captures the state so the handler knows which state the event came from.
            // Add throws if the key already exists; the setter's prior unsubscribe removes it, so
            // a state that transitions to itself is re-added cleanly.
            _transitionTriggerHandlers.Add(state, (sender, e) => TransitionTriggeredHandler(e, state));

            EventHandler<TransitionTriggeredEventArgs> handler;

            if (_transitionTriggerHandlers.TryGetValue(state, out handler))
            {
                state.Transitions.EachDo(x => x.TransitionTriggered += handler);
            }
        }

        private void UnsubscribeTransitions(IState state)
        {
            if (state == null) return;

            EventHandler<TransitionTriggeredEventArgs> handler;

            if (_transitionTriggerHandlers.TryGetValue(state, out handler))
            {
                state.Transitions.EachDo(x => x.TransitionTriggered -= handler);
                _transitionTriggerHandlers.Remove(state);
            }
        }

        private void TransitionTriggeredHandler(TransitionTriggeredEventArgs e, IState sourceState)
        {
            lock (this._currentStateLock)
            {
                // Drops events whose source state is no longer current, such as a second
                // transition firing after the first one has already moved the machine.
                if (ReferenceEquals(this.CurrentState, sourceState) == false)
                {
                    return;
                }

                // The target becomes current before it is entered, so its own transitions are
                // subscribed before its entry code can fire them; both steps run under the lock.
                this.CurrentState = e.TargetState;
                e.Transition.EnterTargetState();
            }
        }
    }
}
