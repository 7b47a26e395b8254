/*
 * Adapts a Trigger<TIn> into a Trigger<TOut> by running each fired value through a converter. It
 * overrides Triggered with its own delegate field and subscribes to the wrapped trigger only while
 * it has listeners. On each inner firing it casts the data to TIn, converts it and raises its own
 * event.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public class TriggerConverter<TIn, TOut> : Trigger<TOut>
    {
        private readonly Trigger<TIn> _trigger;
        private readonly Func<TIn, TOut> _converter;
        /// <summary>
        /// Backs the overridden Triggered event. The base class's event never receives listeners,
        /// which is why OnTriggered is overridden to read this field instead.
        /// </summary>
        private EventHandler<TriggeredEventArgs> _triggered;

        public TriggerConverter(Trigger<TIn> trigger, Func<TIn, TOut> converter)
        {
            // Both arguments are checked here, so the handlers can use them without further
            // checks.
            if (trigger == null)
            {
                throw new ArgumentNullException("trigger");
            }

            if (converter == null)
            {
                throw new ArgumentNullException("converter");
            }

            this._trigger = trigger;
            this._converter = converter;
        }

        public override event EventHandler<TriggeredEventArgs> Triggered
        {
            add
            {
                // The first listener attaches this converter to the wrapped trigger; removing the
                // last one detaches it.
                if (this._triggered == null)
                {
                    this._trigger.Triggered += this.TriggeredHandler;
                }

                this._triggered += value;
            }

            remove
            {
                this._triggered -= value;

                if (this._triggered == null)
                {
                    this._trigger.Triggered -= this.TriggeredHandler;
                }
            }
        }

        protected override void OnTriggered(TOut data)
        {
            var handler = this._triggered;
            if (handler != null)
            {
                handler(this, new TriggeredEventArgs(data));
            }
        }

        private void TriggeredHandler(object sender, TriggeredEventArgs obj)
        {
            // Example: with the converter x => x * 2 over a Trigger<int>, an inner firing with 3
            // reaches listeners as 6, boxed in TriggeredEventArgs.
            this.OnTriggered(this._converter((TIn)obj.Data));
        }
    }
}
