/*
 * Extends the zoom or direct selection workflow with one extra exit: a physical mouse click while
 * in the start state goes straight to the chained next state. The click trigger is located once in
 * the constructor. The transition is added only when the success continuation is chained, after
 * the base class has done its own chaining.
 */
using Tobii.GazeSelection.SelectionMethods.Zoom;
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.SelectionMethods
{
    /// <summary>
    /// <para>
    /// In this workflow a physical mouse click on the start state continues directly to the next state,
    /// in addition to the zoom or direct selection steps of the base workflow.
    /// </para>
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof (IPartialWorkflow))]
    [ExportMetadata("Id", "StandardZoomDirectSelectionOrMouseClickPartial")]
    public class StandardZoomDirectSelectionOrMouseClickPartial : StandardZoomOrDirectSelectionPartial
    {
        /// <summary>
        /// The trigger is located once and reused for every click transition added to the start
        /// state.
        /// </summary>
        private readonly ITrigger _physicalMouseClickTrigger;

        [ImportingConstructor]
        public StandardZoomDirectSelectionOrMouseClickPartial(
            [Import("StandardZoomSelectionMethod")] ZoomSelectionMethod zoomSelectionMethod,
            [Import("ResetTrigger")] ManualTrigger resetTrigger,
            ISettingsStore settingsStore,
            ICoordinateProvider coordinateProvider,
            ITriggerLocator triggerLocator,
            INotifyWorkflowChanged notifyWorkflowChanged,
            IInteractionController interactionController)
            : base(zoomSelectionMethod, resetTrigger, settingsStore, coordinateProvider, triggerLocator,
                notifyWorkflowChanged, interactionController)
        {
            _physicalMouseClickTrigger = triggerLocator.Locate(TriggerType.PhysicalMouseClickTrigger);
        }

        /// <summary>
        /// Base chaining runs first; each call then adds one more click transition to the current
        /// StartState, so chaining twice leaves two such transitions.
        /// </summary>
        public override void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            base.ChainContinuationOnSuccess(nextState);

            StartState.AddTransition(new Transition<object>(_physicalMouseClickTrigger, nextState));
        }
    }
}
