/*
 * Raises Triggered with a Nil payload when a one-shot timer elapses. Adding the first subscriber
 * attaches the Elapsed handler and starts the timer; removing the last one detaches it and stops
 * the timer. ActivateTrigger and DeactivateTrigger are virtual hooks for those two steps. The
 * trigger owns the timer and disposes it.
 */
using System;
using System.ComponentModel.Composition;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Common.Triggers
{
    /// <summary>
    /// Timer which will mandate a trigger as soon as its configured interval passes. The timer is started
    /// when the Triggered event is subscribed, and stopped when unsubscribed.
    /// </summary>
    public class TimerTrigger : DisposableBase, ITrigger
    {
        private readonly IOnetimeTimer _onetimeTimer;
        private EventHandler<TriggeredEventArgs> _triggered;

        /// <summary>
        /// Uses a real OnetimeTimer; the other constructor accepts any IOnetimeTimer, for example a
        /// test double.
        /// </summary>
        public TimerTrigger()
            : this(new OnetimeTimer())
        {
        }

        public TimerTrigger(IOnetimeTimer onetimeTimer)
        {
            // The timer is not checked for null, so it must be non-null before the first subscribe
            // or interval access.
            _onetimeTimer = onetimeTimer;
        }

        public event EventHandler<TriggeredEventArgs> Triggered
        {
            add
            {
                if (_triggered == null)
                {
                    ActivateTrigger();   
                }
                _triggered += value;
            }
            remove
            {
                _triggered -= value;
                if (_triggered == null)
                {
                    DeactivateTrigger();   
                }
            }
        }

        /// <summary>
        /// The interval is held by the timer itself, not by this class.
        /// </summary>
        public double IntervalInMilliseconds 
        {
            get
            {
                return _onetimeTimer.IntervalInMilliseconds;
            }

            set
            {
                _onetimeTimer.IntervalInMilliseconds = value;
            }
        }

        protected virtual void ActivateTrigger()
        {
            _onetimeTimer.Elapsed += ElapsedHandler;
            // The handler is attached before the timer starts, so an early elapse is not missed.
            _onetimeTimer.StartTimer();
        }

        protected virtual void DeactivateTrigger()
        {
            _onetimeTimer.Elapsed -= ElapsedHandler;
            _onetimeTimer.StopTimer();
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                // The timer is stopped before the handler is detached and the timer disposed, so
                // no elapse arrives during teardown.
                _onetimeTimer.StopTimer();
                _onetimeTimer.Elapsed -= ElapsedHandler;
                _onetimeTimer.Dispose();  
            }
        }

        protected virtual void OnTriggered(TriggeredEventArgs e)
        {
            var triggered = _triggered;
            if (triggered != null)
            {
                triggered(this, e);
            }
        }

        private void ElapsedHandler(object sender, ElapsedEventArgs e)
        {
            // Nil as payload: subscribers receive no data.
            OnTriggered(new TriggeredEventArgs(new Nil()));
        }
    }
}
