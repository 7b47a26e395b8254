/*
 * Carries the fired transition and its target state; the target is read from the transition when
 * the args are built.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public class TransitionTriggeredEventArgs : EventArgs
    {
        public TransitionTriggeredEventArgs(ITransition transition)
        {
            // A null transition is refused, since the state machine reads both properties when it
            // handles the event.
            if (transition == null)
            {
                throw new ArgumentNullException("transition");
            }

            TargetState = transition.TargetState;
            Transition = transition;
        }

        public IState TargetState { get; private set; }

        public ITransition Transition { get; private set; }
    }
}
