/*
 * Registers a non-shared single-zoom workflow part under the id "StandardZoomPartial" on top of
 * SingleZoomPartialBase, using the standard zoom selection method. Both constructors locate the
 * begin trigger and the gaze-outside-desktop trigger. They differ only in the second trigger
 * argument: the composed constructor passes the located begin timer, and the other takes any
 * trigger from its caller.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Exports
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "StandardZoomPartial")]
    public class StandardZoomPartial : SingleZoomPartialBase
    {
        /// <summary>
        /// The container composes the part through this constructor, and it passes the BeginTimer
        /// trigger in the same position where the other constructor passes its caller's
        /// stopTrigger.
        /// </summary>
        [ImportingConstructor]
        public StandardZoomPartial(
            [Import("StandardZoomSelectionMethod")] ZoomSelectionMethod zoomSelectionMethod,
            ITriggerLocator triggerLocator,
            INotifyWorkflowChanged notifyWorkflowChanged,
            IInteractionController interactionController,
            ISettingsStore settingsStore)
            : base(zoomSelectionMethod, triggerLocator.Locate(TriggerType.BeginTrigger),
                   triggerLocator.Locate(TriggerType.BeginTimer), triggerLocator.Locate(TriggerType.GazeOutsideDesktopTrigger), notifyWorkflowChanged, interactionController, settingsStore)
        {
        }

        /// <summary>
        /// This constructor has no ImportingConstructor attribute, so composition does not use it;
        /// code that builds the part directly can supply its own stopTrigger in place of the begin
        /// timer.
        /// </summary>
        public StandardZoomPartial(
            [Import("StandardZoomSelectionMethod")] ZoomSelectionMethod zoomSelectionMethod,
            ITriggerLocator triggerLocator,
            ITrigger stopTrigger,
            INotifyWorkflowChanged notifyWorkflowChanged,
            IInteractionController interactionController,
            ISettingsStore settingsStore)
            : base(zoomSelectionMethod, triggerLocator.Locate(TriggerType.BeginTrigger), stopTrigger,
                  triggerLocator.Locate(TriggerType.GazeOutsideDesktopTrigger), notifyWorkflowChanged, interactionController, settingsStore)
        {
        }
    }
}
