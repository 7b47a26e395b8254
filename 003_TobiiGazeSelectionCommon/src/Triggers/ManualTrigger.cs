using System;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Common.Triggers
{
    /// <summary>
    /// An Object which can trigger fire a trigger in the state machine when user calls Trigger
    /// Generice class, which has the type of the object that needs to be passed.
    /// </summary>
    /// <typeparam name="T">Type of the trigger</typeparam>
    public class ManualTrigger<T> : Trigger<T>
    {
        public void Trigger(T data)
        {
            OnTriggered(data);
        }
    }

    /// <summary>
    /// An Object which fires a trigger in the state machine when user calls Trigger with any value.
    /// </summary>
    public class ManualTrigger : ITrigger, IManualTrigger
    {
        public event EventHandler<TriggeredEventArgs> Triggered;

        /// <summary>
        /// The value is passed to subscribers as is; nothing happens if no one is subscribed.
        /// </summary>
        public void Trigger(object value)
        {
            if (Triggered != null)
            {
                Triggered(this, new TriggeredEventArgs(value));
            }
        }
    }
}
