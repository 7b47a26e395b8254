/*
 * A named workflow whose typed start state receives a value on entry, and which owns disposables
 * through the shared reference counts of its base. The constructors chain down to one that takes a
 * supplier, and Run asks that supplier for a value each time before entering the start state with
 * it.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;
    using System.Collections.Generic;

    public class Workflow<T> : SharedDisposablesContainerBase, IWorkflow
    {
        private readonly string _name;
        private readonly StateBase<T> _startState;
        private readonly Func<T> _startDataSupplier;

        /// <summary>
        /// Owns no disposables and starts with default(T).
        /// </summary>
        public Workflow(string name, StateBase<T> startState)
            : this(name, startState, new List<IDisposable>())
        {
        }

        public Workflow(string name, StateBase<T> startState, IEnumerable<IDisposable> disposables)
            : this(name, startState, disposables, default(T))
        {
        }

        /// <summary>
        /// The fixed value is captured in a lambda, so every Run delivers the same object.
        /// </summary>
        public Workflow(string name, StateBase<T> startState, IEnumerable<IDisposable> disposables, T startData)
            : this(name, startState, disposables, () => startData)
        {
        }

        /// <summary>
        /// Name, start state and supplier are checked in that order before anything is stored or
        /// registered.
        /// </summary>
        public Workflow(string name, StateBase<T> startState, IEnumerable<IDisposable> disposables,
            Func<T> startDataSupplier)
        {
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
            else if (startDataSupplier == null)
            {
                throw new ArgumentNullException("startDataSupplier");
            }

            this._name = name;
            this._startState = startState;
            this._startDataSupplier = startDataSupplier;
            // Registration increments the shared counts, so disposing this workflow disposes each
            // item only if no other container still holds it.
            this.AddDisposables(disposables);
        }

        public string Name
        {
            get { return this._name; }
        }

        public IState StartState { get { return this._startState; } }

        public virtual void Run()
        {
            // The supplier runs on every call, so a Func that returns fresh data gives each run
            // its own value.
            this._startState.EnterState(this._startDataSupplier());
        }
    }
}
