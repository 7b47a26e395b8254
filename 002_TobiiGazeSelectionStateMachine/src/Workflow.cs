/*
 * A named workflow that starts at a parameterless state. Run only enters the start state, and the
 * state machine follows transitions from there.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public class Workflow : IWorkflow
    {
        private readonly string _name;
        private readonly StateBase _startState;

        public Workflow(string name, StateBase startState)
        {
            // A null name throws ArgumentNullException and an empty one throws ArgumentException;
            // CoreStateMachine reports this name in its events.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            else if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Workflow name cannot be empty.");
            }
            else if (startState == null)
            {
                throw new ArgumentNullException("startState");
            }

            this._name = name;
            this._startState = startState;
        }

        public IState StartState { get { return this._startState; } }

        public string Name
        {
            get { return this._name; }
        }

        public virtual void Run()
        {
            // Virtual, so subclasses can add work around entering the start state.
            this._startState.EnterState();
        }
    }
}
