/*
 * Makes a zoom partial workflow available to MEF composition. It matches HighPrecisionZoomPartial
 * except that the imported selection method is the export named
 * "HighPrecisionZoomSelectionMethodWithoutClickMarker", so any difference in behaviour comes from
 * that method.
 */
namespace Tobii.GazeSelection.SelectionMethods.Zoom.Exports
{
    using System.ComponentModel.Composition;
    using Common;
    using Common.EyeTracking;
    using Common.Selection;
    using Common.Settings;
    using Common.Triggers;
    using Models;
    using StateMachine;

    /// <summary>
    /// NonShared gives every import its own instance; the Id metadata must differ from the other
    /// partials, because all of them export the same IPartialWorkflow contract.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "HighPrecisionZoomPartialWithoutClickMarker")]
    public class HighPrecisionZoomPartialWithoutClickMarker : SingleZoomPartialBase
    {
        /// <summary>
        /// The triggers are located exactly as in HighPrecisionZoomPartial: EndTrigger to start,
        /// EndTimer to stop and GazeOutsideDesktopTrigger for shutdown.
        /// </summary>
        [ImportingConstructor]
        public HighPrecisionZoomPartialWithoutClickMarker(
            [Import("HighPrecisionZoomSelectionMethodWithoutClickMarker")] ZoomSelectionMethod zoomSelectionMethod,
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
