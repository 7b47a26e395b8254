/*
 * A state machine turns switch press and release events, plus signals from other triggers, into
 * one Triggered event per activation. A press starts an activation and listens once for zoom
 * start. At release, a hold past the timeout with zoom started fires at once. A shorter hold after
 * zoom waits for a timer trigger tick, which also fires. A release before zoom waits for a reset,
 * a zoom start or a new press. Every handler locks _internalState, which is also the state holder.
 */
using System;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Triggers;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.InputMethods.GameController;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    public class StatefulSwitchTriggerBase : DisposableBase, ITrigger
    {
        private readonly ISwitchInput _switchInput;
        private readonly IOnetimeTimer _changeStrategyTimer;
        private readonly IDateTimeProvider _dateTimeProvider;
        /// <summary>
        /// Fired by the change-strategy timer, which runs only while the switch is still held after
        /// zoom has started.
        /// </summary>
        private readonly ManualTrigger _changeStrategyTrigger;
        private readonly ITrigger _timerTrigger;
        private readonly ITrigger _zoomStartedTrigger;
        private readonly ITrigger _resetTrigger;
        private readonly InternalState _internalState;
        private readonly TimeSpan _holdTimeout;

        /// <summary>
        /// Time of the press that began the current activation, used by TimeoutReached.
        /// </summary>
        private DateTime _timestamp;
        private bool _zoomHasStarted;
        /// <summary>
        /// Guards against adding the zoom-started handler twice across repeated activations.
        /// </summary>
        private bool _attachedToZoomStarted;

        public StatefulSwitchTriggerBase(ISwitchInput switchInput, IDateTimeProvider dateTimeProvider, TimeSpan holdTimeout,
            ManualTrigger changeStrategyTrigger, IOnetimeTimer changeStrategyTimer, ITrigger timerTrigger,
            ITrigger zoomStartedTrigger, ITrigger resetTrigger)
        {
            _switchInput = switchInput;
            _dateTimeProvider = dateTimeProvider;
            _holdTimeout = holdTimeout;
            _changeStrategyTrigger = changeStrategyTrigger;
            _changeStrategyTimer = changeStrategyTimer;
            _timerTrigger = timerTrigger;
            _zoomStartedTrigger = zoomStartedTrigger;
            _resetTrigger = resetTrigger;
            _timestamp = dateTimeProvider.CurrentTime;

            _internalState = new InternalState();
            _changeStrategyTimer.Elapsed += OnChangeStrategyTimerElapsed;
            _switchInput.AddEventHandler(OnSwitchAdapterStateChanged);
            _switchInput.Enabled = true;
        }

        public event EventHandler<TriggeredEventArgs> Triggered;

        protected override void Dispose(bool disposeManaged)
        {
            // The IsDisposed check keeps a second dispose from repeating the unsubscriptions.
            if (disposeManaged && !IsDisposed)
            {
                _switchInput.Enabled = false;
                _switchInput.RemoveEventHandler(OnSwitchAdapterStateChanged);
                _changeStrategyTimer.Elapsed -= OnChangeStrategyTimerElapsed;
                _resetTrigger.Triggered -= ResetTriggeredHandler;
                _zoomStartedTrigger.Triggered -= ZoomStartedTriggeredHandler;
                _timerTrigger.Triggered -= OnTimerTriggered;
            }
        }

        private void OnTimerTriggered(object sender, TriggeredEventArgs e)
        {
            lock (_internalState)
            {
                // A timer tick is recast as a ButtonUp so it flows through the same transition
                // logic; it acts only in TimerTick state and only if sender is the timer trigger.
                var args = new InputDeviceEventArgs(null, InputDeviceEvent.ButtonUp, 0);
                UpdateInternalState(sender, args);
            }
        }

        private void FireTriggered(TriggeredEventArgs args)
        {
            var handler = Triggered;
            if (handler == null)
                return;

            handler(this, args);
        }

        private void OnChangeStrategyTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            FireChangeStrategy();
        }

        private void FireChangeStrategy()
        {
            _changeStrategyTrigger.Trigger(this);
        }

        private void OnSwitchAdapterStateChanged(object sender, InputDeviceEventArgs args)
        {
            lock (_internalState)
            {
                // A new press while waiting for a reset abandons that wait and restarts at
                // ActivationStart, so the press is handled below as a fresh activation.
                if (_internalState.Is(WaitingFor.SelectionDone) && args.Trigger == InputDeviceEvent.ButtonDown)
                {
                    _resetTrigger.Triggered -= ResetTriggeredHandler;
                    _internalState.SetTo(WaitingFor.ActivationStart);
                }
                UpdateInternalState(sender, args);
            }
        }

        private void UpdateInternalState(object sender, InputDeviceEventArgs args)
        {
            var trigger = args.Trigger;

            // Only one branch runs per event, and each requires a given state and sender, so
            // events in any other state are ignored.
            if (ActivationProcessJustStarted(sender, trigger))
            {
                _zoomHasStarted = false;
                _timestamp = _dateTimeProvider.CurrentTime;
                _internalState.SetTo(WaitingFor.SwitchUp);
                if(!_attachedToZoomStarted)
                {
                    _attachedToZoomStarted = true;
                    _zoomStartedTrigger.Triggered += ZoomStartedTriggeredHandler;
                }
            }
            else if (SwitchButtonWasReleased(sender, trigger))
            {
                // Releasing ends any pending change-strategy timer, whatever the outcome.
                _changeStrategyTimer.StopTimer();
                // Example: with a holdTimeout of 1 s, a press at 0 s, zoom started, and a release
                // at 1.5 s, it fires now. A release at 0.8 s waits for the timer tick instead.
                if(TimeoutReached())
                {
                    FireTriggered(new TriggeredEventArgs(new Nil()));
                    _internalState.SetTo(WaitingFor.ActivationStart);
                }
                else if (_zoomHasStarted)
                {
                    _timerTrigger.Triggered += OnTimerTriggered;
                    _internalState.SetTo(WaitingFor.TimerTick);
                }
                else
                {
                    _internalState.SetTo(WaitingFor.SelectionDone);
                    _resetTrigger.Triggered += ResetTriggeredHandler;
                }
            }
            else if (ShouldEndActivationProcessBecauseTimerElapsed(sender, trigger))
            {
                // Clears everything so the next press starts a new activation from scratch.
                _zoomHasStarted = false;
                _zoomStartedTrigger.Triggered -= ZoomStartedTriggeredHandler;
                _attachedToZoomStarted = false;
                _timerTrigger.Triggered -= OnTimerTriggered;
                _internalState.SetTo(WaitingFor.ActivationStart);
                FireTriggered(new TriggeredEventArgs(new Nil()));
            }
        }

        /// <summary>
        /// One-shot: it unsubscribes itself. While the switch is held it starts the change-strategy
        /// timer. If the switch was already released, it moves from waiting for a reset to waiting
        /// for a timer tick.
        /// </summary>
        private void ZoomStartedTriggeredHandler(object sender, TriggeredEventArgs e)
        {
            lock (_internalState)
            {
                _zoomHasStarted = true;
                _zoomStartedTrigger.Triggered -= ZoomStartedTriggeredHandler;
                _attachedToZoomStarted = false;
                if (_internalState.Is(WaitingFor.SwitchUp))
                {
                    _changeStrategyTimer.StartTimer();
                }
                else if (_internalState.Is(WaitingFor.SelectionDone))
                {
                    _resetTrigger.Triggered -= ResetTriggeredHandler;
                    _internalState.SetTo(WaitingFor.TimerTick);
                    _timerTrigger.Triggered += OnTimerTriggered;
                }
            }
        }

        /// <summary>
        /// Acts only while waiting for SelectionDone; otherwise the event is ignored and the
        /// handler stays attached.
        /// </summary>
        private void ResetTriggeredHandler(object sender, TriggeredEventArgs e)
        {
            lock (_internalState)
            {
                if (_internalState.Is(WaitingFor.SelectionDone))
                {
                    _resetTrigger.Triggered -= ResetTriggeredHandler;
                    _internalState.SetTo(WaitingFor.ActivationStart);
                }
            }
        }
      
        private bool ShouldEndActivationProcessBecauseTimerElapsed(object sender, InputDeviceEvent trigger)
        {
            return _internalState.Is(WaitingFor.TimerTick) && trigger == InputDeviceEvent.ButtonUp && sender == _timerTrigger;
        }

        private bool SwitchButtonWasReleased(object sender, InputDeviceEvent trigger)
        {
            return _internalState.Is(WaitingFor.SwitchUp) && trigger == InputDeviceEvent.ButtonUp && sender == _switchInput;
        }

        private bool ActivationProcessJustStarted(object sender, InputDeviceEvent trigger)
        {
            // Any event from the switch input other than ButtonUp starts an activation.
            return _internalState.Is(WaitingFor.ActivationStart) && trigger != InputDeviceEvent.ButtonUp && sender == _switchInput;
        }

        private bool TimeoutReached()
        {
            // Without a zoom start the hold timeout never counts as reached.
            if (!_zoomHasStarted)
                return false;
            return _holdTimeout < _dateTimeProvider.CurrentTime - _timestamp;
        }

        /// <summary>
        /// Holds the current WaitingFor value and serves as the lock object; its default is
        /// ActivationStart.
        /// </summary>
        private class InternalState
        {
            private WaitingFor _state;

            public bool Is(WaitingFor i)
            {
                return _state == i;
            }

            public void SetTo(WaitingFor i)
            {
                _state = i;
            }
        }

        private enum WaitingFor
        {
            /// <summary>
            /// Default state. 
            /// </summary>
            ActivationStart = 0,
            /// <summary>
            /// Waiting for switch button up
            /// </summary>
            SwitchUp = 1,
            /// <summary>
            /// Zoom animation has ended, now waiting for timer to timeout
            /// </summary>
            TimerTick = 2,
            /// <summary>
            /// Timer has not expired before switch button was released
            /// </summary>
            SelectionDone = 3
        }
    }
}
