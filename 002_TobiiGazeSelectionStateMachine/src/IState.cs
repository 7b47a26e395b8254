/*
 * The read-only view of a state that CoreStateMachine relies on: its name, cutoff flag and
 * outgoing transitions.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System.Collections.Generic;

    public interface IState
    {
        bool AllowsCutoff { get; }

        string Name { get; }
        
        IEnumerable<ITransition> Transitions { get; }
    }
}
