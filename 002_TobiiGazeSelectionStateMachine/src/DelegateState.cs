/*
 * A parameterless state whose entry runs the delegate given at construction; the one-argument
 * constructor gives it an empty name.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public class DelegateState : StateBase
    {
        private readonly Action _enterAction;

        public DelegateState(Action enterAction) : this(string.Empty, enterAction)
        {
        }

        public DelegateState(string name, Action enterAction) : base(name)
        {
            // A null action is refused here, so EnterState can invoke it without a check.
            if (enterAction == null)
            {
                throw new ArgumentNullException("enterAction");
            }

            this._enterAction = enterAction;
        }

        public override void EnterState()
        {
            this._enterAction();
        }
    }
}
