/*
 * Merges several ITrigger sources into one Triggered event, and also lets callers fire that event
 * directly through Trigger. Subscription to the children is lazy: adding the first handler hooks
 * ForwardTriggering into every child, and removing the last handler unhooks them. Forwarded events
 * keep the child as sender, while manual triggers use the composite as sender. Dispose unhooks
 * every child and disposes those that implement IDisposable, so the composite owns its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Common.Triggers
{
    /// <summary>
    ///  Composes triggers into one.
    ///  Triggers when one of the underlying triggers fires a signal.
    ///  Can also be triggered manually.
    /// </summary>
    public class CompositeTrigger : DisposableBase, ITrigger, IManualTrigger
    {
        /// <summary>
        /// The set of children is fixed after construction.
        /// </summary>
        private readonly List<ITrigger> _triggers = new List<ITrigger>();

        private EventHandler<TriggeredEventArgs> _triggeredEvent;

        public CompositeTrigger(params ITrigger[] triggers)
        {
            _triggers.AddRange(triggers);
        }

        /// <summary>
        /// ToArray materialises the sequence once before the params constructor copies it.
        /// </summary>
        public CompositeTrigger(IEnumerable<ITrigger> triggers)
            : this(triggers.ToArray())
        { }

        public event EventHandler<TriggeredEventArgs> Triggered
        {
            add
            {
                // Children are hooked only on the change from zero handlers to one, so no child
                // carries ForwardTriggering twice.
                if (_triggeredEvent == null)
                {
                    foreach (var trigger in _triggers)
                    {
                        trigger.Triggered += ForwardTriggering;
                    }
                }
                _triggeredEvent += value;
            }
            remove
            {
                _triggeredEvent -= value;
                if (_triggeredEvent == null)
                {
                    foreach (var trigger in _triggers)
                    {
                        trigger.Triggered -= ForwardTriggering;
                    }
                }
            }
        }

        public void Trigger(object value)
        {
            // The local copy keeps a remove between the null check and the call from nulling the
            // delegate.
            var triggeringHandler = _triggeredEvent;
            if (triggeringHandler != null)
            {
                triggeringHandler(this, new TriggeredEventArgs(value));
            }
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                foreach (var trigger in _triggers)
                {
                    trigger.Triggered -= ForwardTriggering;
                    // Children without IDisposable are only unhooked.
                    var disposable = trigger as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
        }

        private void ForwardTriggering(object sender, TriggeredEventArgs e)
        {
            var triggering = _triggeredEvent;
            if (triggering != null)
            {
                // Passes the child's sender and args through unchanged.
                triggering(sender, e);
            }
        }
    }
}
