/*
 * A named workflow whose start state CoreStateMachine makes current before calling Run.
 */
namespace Tobii.GazeSelection.StateMachine
{
    public interface IWorkflow
    {
        string Name { get; }

        IState StartState { get; }

        void Run();
    }
}
