/*
 * Registers a variant of the zoom-or-direct partial under its own id that only swaps in the zoom
 * method imported under the with-confirmation contract name, reusing the base importing
 * constructor for everything else. When that method reports ShowConfirmationButton, the base
 * constructor always builds the pure zoom setup, whatever the BypassZoom setting.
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
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "StandardZoomOrDirectSelectionWithConfirmationPartial")]
    public class StandardZoomOrDirectSelectionWithConfirmationPartial : StandardZoomOrDirectSelectionPartial
    {
        [ImportingConstructor]
        public StandardZoomOrDirectSelectionWithConfirmationPartial([Import("StandardZoomSelectionMethodWithConfirmation")] ZoomSelectionMethod zoomSelectionMethod,
            [Import("ResetTrigger")] ManualTrigger resetTrigger, ISettingsStore settingsStore, ICoordinateProvider coordinateProvider, ITriggerLocator triggerLocator,
            INotifyWorkflowChanged notifyWorkflowChanged, IInteractionController interactionController)
            : base(zoomSelectionMethod, resetTrigger, settingsStore, coordinateProvider, triggerLocator, notifyWorkflowChanged, interactionController)
        { }
    }
}
