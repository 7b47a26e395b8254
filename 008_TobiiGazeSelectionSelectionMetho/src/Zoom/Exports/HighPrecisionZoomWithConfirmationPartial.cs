/*
 * Makes a zoom partial workflow available to MEF composition. It reuses all of
 * HighPrecisionZoomPartial's trigger wiring and only swaps in the selection method exported as
 * "HighPrecisionZoomSelectionMethodWithConfirmation".
 */
namespace Tobii.GazeSelection.SelectionMethods.Zoom.Exports
{
    using System.ComponentModel.Composition;
    using Common;
    using Common.EyeTracking;
    using Common.Settings;
    using Common.Selection;
    using Models;
    using StateMachine;

    /// <summary>
    /// These attributes are declared again on the subclass so that it is exported under its own Id.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "HighPrecisionZoomWithConfirmationPartial")]
    public class HighPrecisionZoomWithConfirmationPartial : HighPrecisionZoomPartial
    {
        /// <summary>
        /// Every argument is forwarded unchanged; only the Import name on the selection method
        /// differs from the base class.
        /// </summary>
        [ImportingConstructor]
        public HighPrecisionZoomWithConfirmationPartial(
            [Import("HighPrecisionZoomSelectionMethodWithConfirmation")] ZoomSelectionMethod zoomSelectionMethod,
            ITriggerLocator triggerLocator,
            INotifyWorkflowChanged notifyWorkflowChanged,
            IInteractionController interactionController,
            ISettingsStore settingsStore)
            : base(
                zoomSelectionMethod,
                triggerLocator,
                notifyWorkflowChanged,
                interactionController,
                settingsStore)
        {
        }
    }
}
