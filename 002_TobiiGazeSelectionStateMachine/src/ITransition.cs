/*
 * An edge to a target state that announces when its trigger fires and enters the target only when
 * told to.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public interface ITransition
    {
        event EventHandler<TransitionTriggeredEventArgs> TransitionTriggered;

        IState TargetState { get; }

        void EnterTargetState();
    }
}
