/*
 * Adds a drag-and-drop exit path to the activation feedback step. The start state remembers the
 * drag point it is entered with. When the workflow being left is either sticky drag-and-drop
 * workflow, a failure trigger fires with that point and leads into the injected left-button
 * release workflow. The failure transition exists only after ChainContinuationOnFailure has been
 * called.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.SelectionMethods.ClickMarker;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.ActivationFeedback
{
    /// <summary>
    /// A partial workflow used in drag and drop workflows, which releases the left mouse button
    /// when a sticky drag and drop workflow is left before the drop.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "DropActivationFeedbackPartial")]
    public class DropActivationFeedbackPartial : ActivationFeedbackPartial
    {
        private readonly IPartialWorkflow _leftReleaseWorkflow;
        private readonly ManualTrigger<object> _failureTrigger;
        private DiuPoint _dragPoint;

        [ImportingConstructor]
        public DropActivationFeedbackPartial([Import("ReleaseLeftMouseButton")]IPartialWorkflow leftReleaseWorkflow, 
            ITriggerLocator triggerLocator, IInteractionController interactionController, 
            INotifyWorkflowChanged workflowChangedNotifier)
            : base(triggerLocator, interactionController, workflowChangedNotifier)
        {
            _leftReleaseWorkflow = leftReleaseWorkflow;
            _failureTrigger = new ManualTrigger<object>();

            // Subscribed once, for the whole lifetime of the instance. The base class instead
            // attaches its handlers on each entry and removes them afterwards.
            workflowChangedNotifier.CurrentWorkflowChanging += WorkflowChangedNotifierOnCurrentWorkflowChanging;
        }

        public override void ChainContinuationOnFailure(StateBase<object> failureState)
        {
            // Goes to the release workflow's start state; the failureState argument is not used.
            var failure2MouseReleaseTransition = new Transition<object>(_failureTrigger, _leftReleaseWorkflow.StartState);
            StartState.AddTransition(failure2MouseReleaseTransition);
        }

        protected override void StartPartialCallback(object value)
        {
            base.StartPartialCallback(value);

            // Only a DiuPoint replaces the stored point; any other value keeps the previous one,
            // which is the default point before the first drag.
            if (value is DiuPoint)
            {
                _dragPoint = (DiuPoint)value;
            }
        }

        private void WorkflowChangedNotifierOnCurrentWorkflowChanging(object sender, CurrentWorkflowChangingEventArgs args)
        {
            // Compares the name of the workflow being left, so switching into a sticky
            // drag-and-drop workflow does not fire the release.
            if (args.OldWorkflowName.Equals(WorkflowNameDefinitions.StickyDragDropWorkflowName) 
                || args.OldWorkflowName.Equals(WorkflowNameDefinitions.HighPrecisionStickyDragDropWorkflowName))
            {
                _failureTrigger.Trigger(_dragPoint);
            }
        }
    }
}
