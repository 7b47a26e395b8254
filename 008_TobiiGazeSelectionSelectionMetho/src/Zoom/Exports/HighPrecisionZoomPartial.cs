/*
 * Makes a zoom partial workflow available to MEF composition. It passes the zoom selection method
 * exported as "HighPrecisionZoomSelectionMethod" and three triggers from the trigger locator to
 * SingleZoomPartialBase, which builds the workflow.
 */
namespace Tobii.GazeSelection.SelectionMethods.Zoom.Exports
{
    using System.ComponentModel.Composition;
    using Common;
    using Common.EyeTracking;
    using Common.Settings;
    using Common.Selection;
    using Common.Triggers;
    using Models;
    using StateMachine;

    /// <summary>
    /// NonShared makes the container create a new instance for each import, so no two consumers
    /// share one state machine; the Id metadata tells this export apart from the other
    /// IPartialWorkflow exports.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "HighPrecisionZoomPartial")]
    public class HighPrecisionZoomPartial : SingleZoomPartialBase
    {
        /// <summary>
        /// EndTrigger starts the workflow, EndTimer stops it and GazeOutsideDesktopTrigger is
        /// passed as the shutdown trigger, all looked up once at construction.
        /// </summary>
        [ImportingConstructor]
        public HighPrecisionZoomPartial(
            [Import("HighPrecisionZoomSelectionMethod")] ZoomSelectionMethod zoomSelectionMethod,
            ITriggerLocator triggerLocator,
            INotifyWorkflowChanged notifyWorkflowChanged,
            IInteractionController interactionController,
            ISettingsStore settingsStore)
            : base(
                zoomSelectionMethod: zoomSelectionMethod,
                startTrigger: triggerLocator.Locate(TriggerType.EndTrigger),
                stopTrigger: triggerLocator.Locate(TriggerType.EndTimer),
                applicationShutdownTrigger: triggerLocator.Locate(TriggerType.GazeOutsideDesktopTrigger),
                notifyWorkflowChanged: notifyWorkflowChanged,
                interactionController: interactionController,
                settingsStore: settingsStore)
        {
        }
    }
}
