/*
 * Same auto-hide step as its base, exported under its own id.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.SelectionMethods.AutoHide
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "AutoHideTaskbarWithOffsetPartial")]
    public class AutoHideTaskbarWithOffsetPartial : AutoHideTaskbarPartial
    {
        /// <summary>
        /// Waits on the desktop gaze area trigger that includes a taskbar-width offset. It passes
        /// false for switch-only, so for fixation the GazeAutoHideTaskbar setting alone decides.
        /// </summary>
        [ImportingConstructor]
        public AutoHideTaskbarWithOffsetPartial(
            ITriggerLocator triggerLocator,
            INotifyWorkflowChanged notifyWorkflowChanged,
            ITaskbarVisibilityMonitor taskbarVisibilityMonitor)
            : base(triggerLocator.Locate(TriggerType.DesktopGazeAreaWithTaskbarWidthOffsetTrigger), notifyWorkflowChanged, taskbarVisibilityMonitor, false)
        {
        }
    }
}
