/*
 * Registers a non-shared workflow part for composition under the id "StandardDualZoomPartial" that
 * connects the standard zoom selection method to the dual-zoom base. It gets four triggers from
 * the trigger locator and passes them, with the coordinate, settings, display-area and
 * workflow-change services, into DualZoomPartialBase.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Exports
{
    /// <summary>
    /// A non-shared creation policy makes the container build a new instance for each import, so no
    /// two workflows share this part's states.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof (IPartialWorkflow))]
    [ExportMetadata("Id", "StandardDualZoomPartial")]
	public class StandardTwoPointZoomPartial : DualZoomPartialBase
    {
        /// <summary>
        /// The located triggers are positional base arguments, in this order: begin trigger, begin
        /// timer, gaze-outside-desktop, coordinate starvation.
        /// </summary>
        [ImportingConstructor]
        public StandardTwoPointZoomPartial([Import("StandardZoomSelectionMethod")] ZoomSelectionMethod zoomSelectionMethod,
            ICoordinateProvider coordinateProvider,
            ISettingsStore settingsStore,
            IDisplayAreaProvider areaProvider,
            ITriggerLocator triggerLocator,
            INotifyWorkflowChanged workflowChangeNotifier)
            : base(zoomSelectionMethod, coordinateProvider, settingsStore, areaProvider, 
            triggerLocator.Locate(TriggerType.BeginTrigger),
            triggerLocator.Locate(TriggerType.BeginTimer),
            triggerLocator.Locate(TriggerType.GazeOutsideDesktopTrigger),
            triggerLocator.Locate(TriggerType.CoordinateStarvationTrigger),
            workflowChangeNotifier)
        {
        }
    }
}
