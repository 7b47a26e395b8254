/*
 * An abstract state whose subclasses must implement EnterState to receive a value of type T on
 * entry.
 */
namespace Tobii.GazeSelection.StateMachine
{
    public abstract class StateBase<T> : AbstractStateBase
    {
        protected StateBase() : base(string.Empty)
        {
        }

        protected StateBase(string name) : base(name)
        {
        }

        public abstract void EnterState(T data);
    }
}
