/*
 * Wraps a Trigger<T> as a plain ITrigger whose firings carry a fresh Nil instead of the original
 * data, so transitions that expect no value can listen to a typed trigger. It subscribes to the
 * wrapped trigger only while it has listeners of its own.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public class TriggerConverter<T> : ITrigger
    {
        private readonly Trigger<T> _decoratedTrigger;

        private EventHandler<TriggeredEventArgs> _triggered;

        public TriggerConverter(Trigger<T> decoratedTrigger)
        {
            this._decoratedTrigger = decoratedTrigger;
        }

        public event EventHandler<TriggeredEventArgs> Triggered
        {
            add
            {
                // The first listener attaches to the wrapped trigger; removing the last one
                // detaches it again.
                if (this._triggered == null)
                {
                    this._decoratedTrigger.Triggered += this.TriggeredHandler;
                }

                this._triggered += value;
            }

            remove
            {
                this._triggered -= value;

                if (this._triggered == null)
                {
                    this._decoratedTrigger.Triggered -= this.TriggeredHandler;
                }
            }
        }

        private void OnTriggered(TriggeredEventArgs e)
        {
            var handler = this._triggered;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void TriggeredHandler(object sender, TriggeredEventArgs e)
        {
            // The incoming data is dropped; every firing carries a new Nil.
            this.OnTriggered(new TriggeredEventArgs(new Nil()));
        }
    }
}
