/*
 * Builds a MEF-exported workflow step that waits for a zoom selection method to confirm a
 * selection, then hands the point it was started with to the next state. Because of the NonShared
 * policy, each import gets its own instance. When the start state's delegate runs, it stores the
 * incoming point, unblocks interaction and listens once for a workflow change. That change
 * discards the zoom method's pending selection. ChainContinuationOnSuccess links the start state
 * to the next state through the zoom method's SelectionConfirmed event.
 */
using Tobii.GazeSelection.SelectionMethods.Zoom;
using System.ComponentModel.Composition;
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Triggers;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods
{
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "ConfirmActionPartial")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ConfirmActionPartial : IPartialWorkflow
    {
        private readonly ZoomSelectionMethod _zoomSelectionMethod;
        private readonly IInteractionController _interactionController;
        private readonly INotifyWorkflowChanged _workflowChangedNotifier;
        private DiuPoint _point;

        /// <summary>
        /// The contract name picks which exported ZoomSelectionMethod is injected;
        /// HighPrecisionConfirmActionPartial passes a different one through this constructor.
        /// </summary>
        [ImportingConstructor]
        public ConfirmActionPartial(
            [Import("StandardZoomSelectionMethodWithConfirmation")] ZoomSelectionMethod zoomSelectionMethod,
            IInteractionController interactionController,
            INotifyWorkflowChanged workflowChangedNotifier)
        {
            _zoomSelectionMethod = zoomSelectionMethod;
            _interactionController = interactionController;
            _workflowChangedNotifier = workflowChangedNotifier;
            StartState = new DelegateState<object>("PointActionPartialWorkflow.StartState", StartStateAction);
        }

        public StateBase<object> StartState { get; private set; }

        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            // The value selector ignores the event args and reads the _point field when the event
            // fires, so the next state gets the point stored by the latest StartStateAction.
            var transition = new Transition<object>(new EventTrigger<SelectionConfirmedEventArgs, object>(
                                                        handler => _zoomSelectionMethod.SelectionConfirmed += handler,
                                                        handler => _zoomSelectionMethod.SelectionConfirmed -= handler,
                                                        args => _point),
                                                     nextState);

            StartState.AddTransition(transition);
        }

        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
        }

        private void StartStateAction(object o)
        {
            // A null or non-DiuPoint input falls back to a default DiuPoint.
            _point = o is DiuPoint
                         ? (DiuPoint) o
                         : new DiuPoint();

            _interactionController.UnblockInteraction();
            _workflowChangedNotifier.CurrentWorkflowChanged += WorkflowChangedNotifierOnCurrentWorkflowChanged;
        }

        private void WorkflowChangedNotifierOnCurrentWorkflowChanged(object sender, CurrentWorkflowChangedEventArgs currentWorkflowChangedEventArgs)
        {
            // Unsubscribing first makes the handler one-shot, so later workflow changes do not
            // discard again until StartStateAction subscribes anew.
            _workflowChangedNotifier.CurrentWorkflowChanged -= WorkflowChangedNotifierOnCurrentWorkflowChanged;

            _zoomSelectionMethod.DiscardSelecting();
        }
    }
}
