/*
 * Builds a MEF-exported workflow step that waits for a zoom selection method to confirm a
 * selection, then passes on the pair of points it was started with. It follows
 * ConfirmActionPartial step for step but carries a Tuple of two DiuPoints instead of one point.
 * When the start state's delegate runs, it stores the pair, unblocks interaction and listens once
 * for a workflow change, which discards the zoom method's pending selection.
 * ChainContinuationOnSuccess ties the next state to the zoom method's SelectionConfirmed event.
 */
using Tobii.GazeSelection.SelectionMethods.Zoom;
using System;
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
    [ExportMetadata("Id", "ConfirmDualActionPartial")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ConfirmDualActionPartial : IPartialWorkflow
    {
        private readonly ZoomSelectionMethod _zoomSelectionMethod;
        private readonly IInteractionController _interactionController;
        private readonly INotifyWorkflowChanged _workflowChangedNotifier;
        private Tuple<DiuPoint, DiuPoint> _pointTuple;

        /// <summary>
        /// The contract name selects the injected ZoomSelectionMethod;
        /// HighPrecisionConfirmDualActionPartial injects another one through this constructor.
        /// </summary>
        [ImportingConstructor]
        public ConfirmDualActionPartial(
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
            // The pair handed to the next state is the _pointTuple field as read when
            // SelectionConfirmed fires, not anything from its empty event args.
            var transition = new Transition<object>(new EventTrigger<SelectionConfirmedEventArgs, object>(
                                                        handler => _zoomSelectionMethod.SelectionConfirmed += handler,
                                                        handler => _zoomSelectionMethod.SelectionConfirmed -= handler,
                                                        args => _pointTuple),
                                                     nextState);

            StartState.AddTransition(transition);
        }

        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
        }

        private void StartStateAction(object o)
        {
            // The as-cast yields null for null or any other type, for example a single DiuPoint,
            // and the fallback is then a pair of default points.
            _pointTuple = o as Tuple<DiuPoint, DiuPoint>
                         ?? new Tuple<DiuPoint, DiuPoint>(new DiuPoint(), new DiuPoint());

            _interactionController.UnblockInteraction();
            _workflowChangedNotifier.CurrentWorkflowChanged += WorkflowChangedNotifierOnCurrentWorkflowChanged;
        }

        private void WorkflowChangedNotifierOnCurrentWorkflowChanged(object sender, CurrentWorkflowChangedEventArgs currentWorkflowChangedEventArgs)
        {
            // Removing the handler before discarding keeps it from running again on a later
            // workflow change unless the start state runs again.
            _workflowChangedNotifier.CurrentWorkflowChanged -= WorkflowChangedNotifierOnCurrentWorkflowChanged;

            _zoomSelectionMethod.DiscardSelecting();
        }
    }
}
