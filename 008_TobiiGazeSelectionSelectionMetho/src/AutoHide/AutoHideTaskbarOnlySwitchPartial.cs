/*
 * Registers a variant of the auto-hide taskbar partial as a non-shared MEF partial workflow. Each
 * import gets a new instance under its own id. It is driven by the switch trigger taken from the
 * trigger locator and passes true as the base constructor's last argument.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.Common.Triggers;

namespace Tobii.GazeSelection.SelectionMethods.AutoHide
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "AutoHideTaskbarOnlySwitchPartial")]
    public class AutoHideTaskbarOnlySwitchPartial : AutoHideTaskbarPartial
    {
        [ImportingConstructor]
        public AutoHideTaskbarOnlySwitchPartial(ITriggerLocator triggerLocator, INotifyWorkflowChanged notifyWorkflowChanged, ITaskbarVisibilityMonitor taskbarVisibilityMonitor)
            : base(triggerLocator.Locate(TriggerType.SwitchTrigger), notifyWorkflowChanged, taskbarVisibilityMonitor, true)
        {
        }
    }
}
