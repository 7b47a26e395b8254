/*
 * Registers the mouse click workflow under its own Id, with the confirmation variant of the zoom
 * selection method. The reset trigger and the other dependencies are passed through unchanged, so
 * the mouse click transition is still added when the success continuation is chained.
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
    /// Same as the mouse click workflow, but the zoom selection method shows a confirmation button.
    /// </para>
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "StandardZoomDirectSelectionOrMouseClickWithConfirmationPartial")]
    public class StandardZoomDirectSelectionOrMouseClickWithConfirmationPartial : StandardZoomDirectSelectionOrMouseClickPartial
    {
        /// <summary>
        /// The only difference from the base is the named import, which MEF resolves to the zoom
        /// selection method exported under the confirmation contract name.
        /// </summary>
        [ImportingConstructor]
        public StandardZoomDirectSelectionOrMouseClickWithConfirmationPartial(
            [Import("StandardZoomSelectionMethodWithConfirmation")] ZoomSelectionMethod zoomSelectionMethod,
            [Import("ResetTrigger")] ManualTrigger resetTrigger,
            ISettingsStore settingsStore,
            ICoordinateProvider coordinateProvider,
            ITriggerLocator triggerLocator,
            INotifyWorkflowChanged notifyWorkflowChanged,
            IInteractionController interactionController)
            : base(zoomSelectionMethod, resetTrigger, settingsStore, coordinateProvider, triggerLocator,
                notifyWorkflowChanged, interactionController)
        { }
    }
}
