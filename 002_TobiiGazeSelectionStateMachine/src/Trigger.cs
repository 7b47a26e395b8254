/*
 * Base for typed triggers: subclasses call OnTriggered with a T, which is boxed into
 * TriggeredEventArgs for untyped listeners. The event is virtual so converters can redirect its
 * storage.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public abstract class Trigger<T> : IResettableTrigger
    {
        public virtual event EventHandler<TriggeredEventArgs> Triggered;

        public virtual void Reset()
        {
        }

        /// <summary>
        /// Does nothing when no one is subscribed.
        /// </summary>
        protected virtual void OnTriggered(T data)
        {
            var handler = this.Triggered;
            if (handler != null)
            {
                handler(this, new TriggeredEventArgs(data));
            }
        }
    }
}
