/*
 * Acts as one step of a state-machine workflow. It waits for the continuous activation feedback
 * trigger, then blocks interaction, marks the activation point if a click marker was given, and
 * fires an internal trigger that moves the workflow on. Entering the start state unblocks
 * interaction and subscribes to both the activation trigger and the current-workflow-changed
 * event. Whichever of the two arrives first removes both handlers, so a workflow switch before
 * activation leaves this step with no subscriptions. ChainContinuationOnSuccess must be called to
 * link that internal trigger to a next state. Failure chaining is left to subclasses.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.SelectionMethods.ClickMarker;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.ActivationFeedback
{
    /// <summary>
    /// This partial waits for the activation trigger, then blocks further interaction and, if a click marker
    /// is present, marks the point of activation.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "ActivationFeedbackPartial")]
    public class ActivationFeedbackPartial : IPartialWorkflow
    {
        private readonly IInteractionController _interactionController;
        private readonly INotifyWorkflowChanged _workflowChangedNotifier;
        private readonly IClickMarker _clickMarker;
        private readonly ITrigger _activationTrigger;
        /// <summary>
        /// Fired only by the activation handler, with the activation data as payload.
        /// ChainContinuationOnSuccess gives it its only transition out of the start state.
        /// </summary>
        private readonly ManualTrigger<object> _activatedTrigger = new ManualTrigger<object>();

        [ImportingConstructor]
        public ActivationFeedbackPartial(ITriggerLocator triggerLocator, IInteractionController interactionController, INotifyWorkflowChanged workflowChangedNotifier)
            : this(triggerLocator, interactionController, workflowChangedNotifier, null)
        {
        }

        /// <summary>
        /// clickMarker may be null, and then nothing is marked. The MEF constructor always passes
        /// null.
        /// </summary>
        public ActivationFeedbackPartial(ITriggerLocator triggerLocator, IInteractionController interactionController, 
            INotifyWorkflowChanged workflowChangedNotifier, IClickMarker clickMarker)
        {
            _interactionController = interactionController;
            _workflowChangedNotifier = workflowChangedNotifier;
            _clickMarker = clickMarker;

            // Located once per instance. With the NonShared policy, every import gets its own
            // instance and so its own subscriptions.
            _activationTrigger = triggerLocator.Locate(TriggerType.ContinousActivationFeedbackTrigger);
            StartState = new DelegateState<object>("ActivationFeedbackPartial.StartState", StartPartialCallback);
        }

        public StateBase<object> StartState { get; private set; }

        /// <summary>
        /// Only the feedback handler listens to the activation trigger; it advances the workflow
        /// once it has left the trigger, so a sticky workflow that comes round to this step again
        /// finds the trigger without listeners and starts it afresh.
        /// </summary>
        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            var state2StateTransition = new Transition<object>(_activatedTrigger, nextState);
            StartState.AddTransition(state2StateTransition);
        }

        public virtual void ChainContinuationOnFailure(StateBase<object> failureState)
        {
        }

        /// <summary>
        /// Interaction blocked by an earlier activation is released before the handlers are
        /// attached again for this entry.
        /// </summary>
        protected virtual void StartPartialCallback(object value)
        {
            _interactionController.UnblockInteraction();

            _activationTrigger.Triggered += ActivationTriggerOnTriggered;
            _workflowChangedNotifier.CurrentWorkflowChanged += WorkflowChangedNotifierOnCurrentWorkflowChanged;
        }

        private void ActivationTriggerOnTriggered(object sender, TriggeredEventArgs triggeredEventArgs)
        {
            // Both handlers are removed before anything else, so only the first activation after
            // each entry is handled.
            _workflowChangedNotifier.CurrentWorkflowChanged -= WorkflowChangedNotifierOnCurrentWorkflowChanged;
            _activationTrigger.Triggered -= ActivationTriggerOnTriggered;

            _interactionController.BlockInteraction();

            if (_clickMarker != null)
            {
                // A default DiuPoint is marked when the data is not a DiuPoint.
                _clickMarker.Mark(((TriggeredEventArgs<object>)triggeredEventArgs).Data is DiuPoint ? ((DiuPoint) ((TriggeredEventArgs<object>)triggeredEventArgs).Data) : new DiuPoint());
            }

            // Fired last, so the next state starts with interaction already blocked and the marker
            // shown. The original trigger data is passed on unchanged.
            _activatedTrigger.Trigger(triggeredEventArgs.Data);
        }

        /// <summary>
        /// Runs when the workflow changes before any activation. It detaches both handlers so that
        /// a later activation does not advance a workflow that is no longer current.
        /// </summary>
        private void WorkflowChangedNotifierOnCurrentWorkflowChanged(object sender, CurrentWorkflowChangedEventArgs currentWorkflowChangedEventArgs)
        {
            _workflowChangedNotifier.CurrentWorkflowChanged -= WorkflowChangedNotifierOnCurrentWorkflowChanged;
            _activationTrigger.Triggered -= ActivationTriggerOnTriggered;
        }
    }

    /// <summary>
    /// Same step exported under its own id. It always passes a ClickMarkerController built from the
    /// settings store, so every activation is marked.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "ActivationFeedbackPartialWithClickMarker")]
    public class ActivationFeedbackPartialWithClickMarker : ActivationFeedbackPartial
    {
        [ImportingConstructor]
        public ActivationFeedbackPartialWithClickMarker(ITriggerLocator triggerLocator, 
            IInteractionController interactionController, INotifyWorkflowChanged workflowChangedNotifier, ISettingsStore settingsStore)
            : base(triggerLocator, interactionController, workflowChangedNotifier, new ClickMarkerController(settingsStore))
        {
        }
    }
}
