/*
 * Registers a variant of the zoom-or-direct partial under its own id, differing only in its
 * inputs: the zoom method is imported under the without-click-marker contract name, and the direct
 * selection method is built with a null click marker. PointsToAverage still comes from
 * WeightOfStartPoint, and the base constructor chooses between the zoom, direct and mixed setups
 * as before.
 */
using Tobii.GazeSelection.SelectionMethods.Zoom;
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.SelectionMethods.ClickMarker;
using Tobii.GazeSelection.SelectionMethods.DirectSelection;
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.SelectionMethods
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "StandardZoomOrDirectSelectionPartialWithoutClickMarker")]
    public class StandardZoomOrDirectSelectionPartialWithoutClickMarker : StandardZoomOrDirectSelectionPartial
    {

        [ImportingConstructor]
        public StandardZoomOrDirectSelectionPartialWithoutClickMarker([Import("StandardZoomSelectionMethodWithoutClickMarker")] ZoomSelectionMethod zoomSelectionMethod,
            [Import("ResetTrigger")] ManualTrigger resetTrigger, ISettingsStore settingsStore, ICoordinateProvider coordinateProvider, ITriggerLocator triggerLocator,
            INotifyWorkflowChanged notifyWorkflowChanged, IInteractionController interactionController)
            : base(zoomSelectionMethod, new DirectSelectionMethod(coordinateProvider, (IClickMarker)null) { PointsToAverage = settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.WeightOfStartPoint) },
                  resetTrigger, settingsStore, triggerLocator, notifyWorkflowChanged, interactionController)
        {
        }
    }
}
