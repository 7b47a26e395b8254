/*
 * A typed state whose entry runs the delegate given at construction with the data it is entered
 * with; without a name it gets an empty one.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public class DelegateState<T> : StateBase<T>
    {
        private readonly Action<T> _enterAction;

        public DelegateState(Action<T> enterAction) : this(string.Empty, enterAction)
        {
        }

        public DelegateState(string name, Action<T> enterAction) : base(name)
        {
            if (enterAction == null)
            {
                throw new ArgumentNullException("enterAction");
            }

            this._enterAction = enterAction;
        }

        /// <summary>
        /// Passes the value delivered by the transition or workflow straight to the action.
        /// </summary>
        public override void EnterState(T data)
        {
            this._enterAction(data);
        }
    }
}
