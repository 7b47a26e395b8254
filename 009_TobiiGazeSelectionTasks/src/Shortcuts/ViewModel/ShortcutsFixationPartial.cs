/*
 * Partial workflow, exported through MEF under the id "ShortcutsFixationPartial", whose single
 * start state waits for gaze in the desktop area. Entering the state subscribes to the desktop
 * gaze area trigger and to workflow-changing notifications. Gaze in the desktop area unsubscribes
 * both handlers and fires the success trigger, which moves to whatever state was chained by
 * ChainContinuationOnSuccess. A workflow change only unsubscribes and fires no transition. Failure
 * goes through a composite trigger that wraps the manual failure trigger.
 */
namespace Tobii.GazeSelection.Tasks.Shortcuts.ViewModel
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;

    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.Triggers;
    using Tobii.GazeSelection.StateMachine;

    using ZalreRia.SharedComponents.Utilities;

    /// <summary>
    /// Implements a partial workflow that succeeds when the gaze enters the desktop area.
    /// </summary>
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "ShortcutsFixationPartial")]
    public class ShortcutsFixationPartial : DisposableBase, IPartialWorkflow
    {
        private readonly ITrigger _fail;
        private readonly ITrigger _desktopGazeAreaTrigger;
        private readonly ManualTrigger<object> _success;
        private readonly ManualTrigger<object> _manualFailure;
        private readonly INotifyWorkflowChanged _notifyWorkflowChanged;

        [ImportingConstructor]
        public ShortcutsFixationPartial(ITriggerLocator triggerLocator, INotifyWorkflowChanged notifyWorkflowChanged)
        {
            _notifyWorkflowChanged = notifyWorkflowChanged;
            // We define state required by partial workflow here and define what to do in state between entering
            // and leaving the state.
            _desktopGazeAreaTrigger = triggerLocator.Locate(TriggerType.DesktopGazeAreaTrigger);
            _success = new ManualTrigger<object>();
            _manualFailure = new ManualTrigger<object>();
            // The failure path is a composite trigger whose only member is the manual failure
            // trigger.
            _fail = new CompositeTrigger(new List<ITrigger>
                                                {
                                                        _manualFailure
                                                });

            // The DelegateState runs EnterAction on entry, so the handlers are attached only while
            // the workflow is in this state, not at construction.
            StartState = new DelegateState<object>(
                    "ShortcutsFixationPartialWorkflow.StartState",
                    EnterAction);
        }

        public StateBase<object> StartState { get; private set; }

        /// <summary>
        /// Adds a transition on the success trigger to the given state. This must be called before
        /// the state is entered for the success to lead anywhere.
        /// </summary>
        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            StartState.AddTransition(new Transition<object>(_success, nextState));
        }

        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
            StartState.AddTransition(new Transition<object>(_fail, failureState));
        }

        protected override void Dispose(bool disposeManaged)
        {
            // LeaveAction runs after the base dispose to detach the handlers whether or not the
            // state was ever entered.
            base.Dispose(disposeManaged);

            // Detach event handlers
            LeaveAction();
        }

        private void EnterAction(object o)
        {
            _desktopGazeAreaTrigger.Triggered += OnGazeInDesktopArea;
            _notifyWorkflowChanged.CurrentWorkflowChanging += OnCurrentWorkflowChanging;
        }

        private void LeaveAction()
        {
            _desktopGazeAreaTrigger.Triggered -= OnGazeInDesktopArea;
            _notifyWorkflowChanged.CurrentWorkflowChanging -= OnCurrentWorkflowChanging;
        }

        private void OnCurrentWorkflowChanging(object sender, CurrentWorkflowChangingEventArgs e)
        {
            LeaveAction();
        }

        private void OnGazeInDesktopArea(object sender, TriggeredEventArgs e)
        {
            // The handlers are detached before success is fired, so a repeated desktop-area
            // trigger cannot fire success again.
            LeaveAction();
            // Nil is the payload because this transition carries no data.
            _success.Trigger(new Nil());
        }
    }
}
