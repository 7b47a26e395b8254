/*
 * A source of Triggered events carrying untyped data, listened to by transitions and converters.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public interface ITrigger
    {
        event EventHandler<TriggeredEventArgs> Triggered;
    }
}
