/*
 * A concrete state with no data whose EnterState does nothing until a subclass overrides it; the
 * default constructor gives it an empty name.
 */
namespace Tobii.GazeSelection.StateMachine
{
    public class StateBase : AbstractStateBase
    {
        public StateBase() : base(string.Empty)
        {
        }

        public StateBase(string name) : base(name)
        {
        }

        public virtual void EnterState()
        {
        }
    }
}
