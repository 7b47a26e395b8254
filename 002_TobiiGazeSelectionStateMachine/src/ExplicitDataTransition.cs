/*
 * A transition into a typed state whose data is set by callers through the Data property rather
 * than taken from the trigger. It subscribes to its trigger only while it has listeners, and
 * raises TransitionTriggered on each trigger firing. The state machine then calls
 * EnterTargetState, which passes the current Data to the target.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public class ExplicitDataTransition<T> : ITransition
    {
        private readonly StateBase<T> _targetState;
        private readonly ITrigger _trigger;

        private EventHandler<TransitionTriggeredEventArgs> _transitionTriggered;

        public ExplicitDataTransition(ITrigger trigger, StateBase<T> targetState)
        {
            this._targetState = targetState;
            this._trigger = trigger;
        }

        public event EventHandler<TransitionTriggeredEventArgs> TransitionTriggered
        {
            add
            {
                // The trigger is subscribed on the first listener only, so one trigger firing
                // produces exactly one TransitionTriggered event, however many listeners are
                // attached.
                if (this._transitionTriggered == null)
                {
                    this._trigger.Triggered += this.TriggeredHandler;
                }

                this._transitionTriggered += value;
            }

            remove
            {
                this._transitionTriggered -= value;

                // Detaches from the trigger once the last listener is gone, so the transition no
                // longer reacts to it.
                if (this._transitionTriggered == null)
                {
                    this._trigger.Triggered -= this.TriggeredHandler;
                }
            }
        }

        public IState TargetState { get { return this._targetState; } }

        /// <summary>
        /// Read at entry time, not at trigger time; if it was never set, the target receives
        /// default(T).
        /// </summary>
        public T Data { get; set; }

        public void EnterTargetState()
        {
            this.RunTargetStateWithData(this.Data);
        }

        private void RunTargetStateWithData(T data)
        {
            this._targetState.EnterState(data);
        }

        /// <summary>
        /// The trigger's own data is ignored.
        /// </summary>
        private void TriggeredHandler(object sender, TriggeredEventArgs e)
        {
            this.OnTransitionTriggered(new TransitionTriggeredEventArgs(this));
        }

        private void OnTransitionTriggered(TransitionTriggeredEventArgs e)
        {
            var handler = this._transitionTriggered;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
