/*
 * Exports a second confirm-action step under its own Id. It reuses ConfirmActionPartial's
 * behaviour unchanged but is built with the ZoomSelectionMethod exported under the high-precision
 * confirmation contract name. It needs its own Export attributes because MEF's Export attribute is
 * not inherited by subclasses.
 */
using Tobii.GazeSelection.SelectionMethods.Zoom;
using System.ComponentModel.Composition;
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.Common.EyeTracking;

namespace Tobii.GazeSelection.SelectionMethods
{
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "HighPrecisionConfirmActionPartial")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class HighPrecisionConfirmActionPartial : ConfirmActionPartial
    {
        [ImportingConstructor]
        public HighPrecisionConfirmActionPartial(
            [Import("HighPrecisionZoomSelectionMethodWithConfirmation")] ZoomSelectionMethod zoomSelectionMethod,
            IInteractionController interactionController,
            INotifyWorkflowChanged workflowChangedNotifier)
            : base(zoomSelectionMethod, interactionController, workflowChangedNotifier)
        {
        }
    }
}
