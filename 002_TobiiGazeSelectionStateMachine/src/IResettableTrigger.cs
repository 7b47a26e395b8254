/*
 * A trigger that also exposes Reset; Trigger<T> implements it as a no-op that subclasses may
 * override.
 */
namespace Tobii.GazeSelection.StateMachine
{
    public interface IResettableTrigger : ITrigger
    {
        void Reset();
    }
}
