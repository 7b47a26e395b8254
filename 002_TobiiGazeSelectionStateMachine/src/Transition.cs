/*
 * Connects a trigger to a parameterless target state. It subscribes to the trigger only while
 * something listens to TransitionTriggered, and turns each trigger firing into a
 * TransitionTriggered event that names itself. It enters the target only when EnterTargetState is
 * called, which CoreStateMachine does after making the target current.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public class Transition : ITransition
    {
        private readonly StateBase _targetState;
        private readonly ITrigger _trigger;

        private EventHandler<TransitionTriggeredEventArgs> _transitionTriggered;

        public Transition(ITrigger trigger, StateBase targetState)
        {
            this._targetState = targetState;
            this._trigger = trigger;
        }

        public event EventHandler<TransitionTriggeredEventArgs> TransitionTriggered
        {
            add
            {
                // Subscribing to the trigger only on the first listener keeps a single trigger
                // subscription, however many listeners attach.
                if (this._transitionTriggered == null)
                {
                    this._trigger.Triggered += this.TriggeredHandler;
                }

                this._transitionTriggered += value;
            }

            remove
            {
                this._transitionTriggered -= value;

                // Once the last listener is removed, the trigger subscription is dropped too,
                // which happens when CoreStateMachine leaves the owning state.
                if (this._transitionTriggered == null)
                {
                    this._trigger.Triggered -= this.TriggeredHandler;
                }
            }
        }

        public IState TargetState { get { return this._targetState; } }

        public void EnterTargetState()
        {
            this._targetState.EnterState();
        }

        /// <summary>
        /// The trigger's data is discarded, because the target state takes no argument.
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
