/*
 * Exports a second dual-point confirm step under its own Id. It reuses ConfirmDualActionPartial's
 * behaviour unchanged but is built with the ZoomSelectionMethod exported under the high-precision
 * confirmation contract name. It repeats the Export attributes because MEF's Export attribute is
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
    [ExportMetadata("Id", "HighPrecisionConfirmDualActionPartial")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class HighPrecisionConfirmDualActionPartial : ConfirmDualActionPartial
    {
        [ImportingConstructor]
        public HighPrecisionConfirmDualActionPartial(
            [Import("HighPrecisionZoomSelectionMethodWithConfirmation")] ZoomSelectionMethod zoomSelectionMethod,
            IInteractionController interactionController,
            INotifyWorkflowChanged workflowChangedNotifier)
            : base(zoomSelectionMethod, interactionController, workflowChangedNotifier)
        {
        }
    }
}
