/*
 * A typed transition that converts trigger data of type TIn to TOut by wrapping the trigger in a
 * TriggerConverter, then delivers the result to the target state.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public class Transition<TIn, TOut> : Transition<TOut>
    {
        public Transition(Trigger<TIn> trigger, StateBase<TOut> targetState, Func<TIn, TOut> converter)
            : base(new TriggerConverter<TIn, TOut>(trigger, converter), targetState)
        {
        }
    }
}
