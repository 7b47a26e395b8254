/*
 * A workflow fragment with an object-typed start state whose success and failure exits
 * WorkflowBuilder wires to other states.
 */
namespace Tobii.GazeSelection.StateMachine
{
    public interface IPartialWorkflow
    {
        StateBase<object> StartState { get; }

        void ChainContinuationOnSuccess(StateBase<object> nextState);

        void ChainContinuationOnFailure(StateBase<object> failureState);
    }
}
