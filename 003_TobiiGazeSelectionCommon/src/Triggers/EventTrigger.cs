/*
 * Turns any .NET event into a Trigger. It takes delegates that attach and detach a handler on the
 * source, plus a converter from the source's EventArgs to trigger data. The source is attached
 * when the first Triggered handler is added and detached when the last is removed. Each source
 * event is converted and passed to OnTriggered, which raises Triggered with the result. The
 * single-type variant passes the event args through unchanged.
 */
using System;
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common.LowLevelHooks;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Common.Triggers
{
    /// <summary>
    /// A class which can be used to convert an event to a trigger in our framework.
    /// </summary>
    public class EventTrigger<TIn, TOut> : Trigger<TOut>, IDisposable 
        where TIn : EventArgs
    {
        private readonly Action<EventHandler<TIn>> _addHandler;
        private readonly Action<EventHandler<TIn>> _removeHandler;
        private readonly Func<TIn, TOut> _converter;
        private EventHandler<TriggeredEventArgs> _triggered;

        /// <summary>
        /// With no remove delegate, detaching is a no-op and the source handler stays attached.
        /// </summary>
        public EventTrigger(Action<EventHandler<TIn>> addHandler, Func<TIn, TOut> converter)
            :this(addHandler, x => { }, converter)
        {
        }

        public EventTrigger(Action<EventHandler<TIn>> addHandler, Action<EventHandler<TIn>> removeHandler, Func<TIn, TOut> converter)
        {
            _addHandler = addHandler;
            _removeHandler = removeHandler;
            _converter = converter;
        }

        public override event EventHandler<TriggeredEventArgs> Triggered
        {
            add
            {
                if (_triggered == null)
                {
                    // Each use of the method group creates a new delegate, but detaching still
                    // works because delegates for the same method and target compare equal.
                    _addHandler.Invoke(EventHandler);   
                }
                _triggered += value;
            }
            remove
            {
                _triggered -= value;
                if (_triggered == null)
                {
                    _removeHandler.Invoke(EventHandler);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                // Calls the remover even when nothing is attached; _triggered itself is not
                // cleared.
                _removeHandler.Invoke(EventHandler);
            }
        }

        protected override void OnTriggered(TOut data)
        {
            var triggering = _triggered;
            if (triggering != null)
            {
                triggering(this, new TriggeredEventArgs(data));
            }
        }

        private void EventHandler(object sender, TIn e)
        {
            // An exception from the converter propagates to whoever raised the source event.
            OnTriggered(_converter(e));
        }
    }

    public class EventTrigger<T> : EventTrigger<T, T>
        where T : EventArgs
    {
        public EventTrigger(Action<EventHandler<T>> addHandler)
            : this(addHandler, x => { })
        {
        }

        /// <summary>
        /// The identity converter makes the trigger data the original args object.
        /// </summary>
        public EventTrigger(Action<EventHandler<T>> addHandler, Action<EventHandler<T>> removeHandler)
            : base(addHandler, removeHandler, x => x)
        {
        }
    }
}
