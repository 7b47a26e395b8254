/*
 * A transition whose target state receives the data carried by the trigger. When the trigger
 * fires, the data is cast to T and stored, and TransitionTriggered is raised. The stored value is
 * handed to the target when CoreStateMachine later calls EnterTargetState.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public class Transition<T> : ITransition
    {
        private readonly StateBase<T> _targetState;
        private readonly ITrigger _trigger;

        private EventHandler<TransitionTriggeredEventArgs> _transitionTriggered;

        public Transition(ITrigger trigger, StateBase<T> targetState)
        {
            _targetState = targetState;
            _trigger = trigger;
        }

        public event EventHandler<TransitionTriggeredEventArgs> TransitionTriggered
        {
            add
            {
                // The trigger is subscribed once, on the first listener, and released when the
                // last listener leaves, as in Transition.
                if (_transitionTriggered == null)
                {
                    _trigger.Triggered += TriggeredHandler;
                }

                _transitionTriggered += value;
            }

            remove
            {
                _transitionTriggered -= value;

                if (_transitionTriggered == null)
                {
                    _trigger.Triggered -= TriggeredHandler;
                }
            }
        }

        public IState TargetState { get { return this._targetState; } }

        /// <summary>
        /// Holds the most recently fired value: a later firing before EnterTargetState replaces it,
        /// and before any firing it is default(T).
        /// </summary>
        private T Data { get; set; }

        public void EnterTargetState()
        {
            this.RunTargetStateWithData(this.Data);
        }

        private void RunTargetStateWithData(T data)
        {
            this._targetState.EnterState(data);
        }

        private void TriggeredHandler(object sender, TriggeredEventArgs e)
        {
            // The cast throws InvalidCastException when the trigger's data is not a T; a null
            // datum cannot be unboxed to a non-nullable value type.
            this.Data = (T)e.Data;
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
