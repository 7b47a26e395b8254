/*
 * A MEF-exported workflow step that waits for the trigger located as
 * TriggerType.ActivationFeedbackTrigger, then moves to the next state. When its start callback
 * runs, it unblocks interaction and subscribes to two events: that trigger's Triggered event and
 * the workflow-changed notification. A workflow change removes both subscriptions again. The start
 * callback and the failure hook are virtual, so a subclass can extend them.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Triggers;

namespace Tobii.GazeSelection.SelectionMethods
{
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "MoveCursorPartial")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MoveCursorPartial : IPartialWorkflow
    {
        private readonly IInteractionController _interactionController;
        private readonly INotifyWorkflowChanged _workflowChangedNotifier;
        /// <summary>
        /// Located once in the constructor and used both as the transition trigger and as a
        /// Triggered event source.
        /// </summary>
        private readonly ITrigger _moveCursorTrigger;
        
        [ImportingConstructor]
        public MoveCursorPartial(
            ITriggerLocator triggerLocator,
            IInteractionController interactionController,
            INotifyWorkflowChanged workflowChangedNotifier)
        {
            _interactionController = interactionController;
            _workflowChangedNotifier = workflowChangedNotifier;

            // Locate the move cursor trigger by trigger type ActivationFeedbackTrigger
            _moveCursorTrigger = triggerLocator.Locate(TriggerType.ActivationFeedbackTrigger);

            StartState = new DelegateState<object>("MoveCursorPartial.StartState", StartPartialCallback);
        }

        public StateBase<object> StartState { get; private set; }

        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            // Move away from start state when the move cursor trigger activates
            var transition = new Transition<object>(_moveCursorTrigger, nextState);
           
            StartState.AddTransition(transition);
        }

        public virtual void ChainContinuationOnFailure(StateBase<object> failureState)
        {
        }

        /// <summary>
        /// An override that skips this base method leaves interaction unchanged and makes neither
        /// the Triggered nor the workflow-changed subscription.
        /// </summary>
        protected virtual void StartPartialCallback(object value)
        {
			// Make sure the system isn't blocked by a previous workflow
            _interactionController.UnblockInteraction();

            // Subscribe to the trigger that activates the move cursor transition
            _moveCursorTrigger.Triggered += MoveCursorTriggerOnTriggered;

            _workflowChangedNotifier.CurrentWorkflowChanged += WorkflowChangedNotifierOnCurrentWorkflowChanged;
        }

        private void WorkflowChangedNotifierOnCurrentWorkflowChanged(object sender, CurrentWorkflowChangedEventArgs currentWorkflowChangedEventArgs)
        {
            // The workflow-changed handler removes itself and the Triggered handler together, so
            // both subscriptions last only until the next workflow change.
            _workflowChangedNotifier.CurrentWorkflowChanged -= WorkflowChangedNotifierOnCurrentWorkflowChanged;

            _moveCursorTrigger.Triggered -= MoveCursorTriggerOnTriggered;
        }

        private void MoveCursorTriggerOnTriggered(object sender, TriggeredEventArgs triggeredEventArgs)
        {
        }
    }
}
