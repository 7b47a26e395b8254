/*
 * Registers the dual zoom or direct selection workflow again under its own Id, with the zoom
 * selection method imported as the confirmation variant and every other dependency passed through
 * unchanged.
 */
using Tobii.GazeSelection.SelectionMethods.Zoom;
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.SelectionMethods
{
    /// <summary>
    /// If the imported method reports ShowConfirmationButton as true, the base constructor picks
    /// pure zoom whatever the bypass and activation settings are.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof (IPartialWorkflow))]
    [ExportMetadata("Id", "StandardDualZoomOrDualDirectSelectionWithConfirmationPartial")]
    public class
        StandardDualZoomOrDualDirectSelectionWithConfirmationPartial : StandardDualZoomOrDualDirectSelectionPartial
    {
        [ImportingConstructor]
        public StandardDualZoomOrDualDirectSelectionWithConfirmationPartial(
            [Import("StandardZoomSelectionMethodWithConfirmation")] ZoomSelectionMethod zoomSelectionMethod,
            ISettingsStore settingsStore, ICoordinateProvider coordinateProvider, ITriggerLocator triggerLocator,
            IDisplayAreaProvider areaProvider, INotifyWorkflowChanged workflowChangeNotifier)
            : base(zoomSelectionMethod, settingsStore, coordinateProvider, triggerLocator, areaProvider,
                workflowChangeNotifier)
        {
        }
    }
}
