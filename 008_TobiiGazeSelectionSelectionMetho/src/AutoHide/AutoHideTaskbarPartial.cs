/*
 * Acts as a workflow step that hides the taskbar once gaze reaches the desktop area, when the
 * settings call for it. On entry it checks taskbar visibility and the settings for the current
 * activation method. If hiding does not apply, it fires the next-workflow trigger at once.
 * Otherwise it waits for the gaze-area trigger, requests the taskbar hidden and then fires.
 * Subscriptions are removed on every way out: the trigger fires, the workflow starts changing, the
 * step skips ahead, or the instance is disposed.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.SelectionMethods.AutoHide
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "AutoHideTaskbarPartial")]
    public class AutoHideTaskbarPartial : DisposableBase, IPartialWorkflow
    {
        readonly INotifyWorkflowChanged _notifyWorkflowChanged;
        readonly ITaskbarVisibilityMonitor _taskbarVisibilityMonitor;
        readonly ITrigger _autoHideTrigger;
        readonly ManualTrigger<object> _nextWorkflowTrigger;
        /// <summary>
        /// When true, fixation activation never hides the taskbar, whatever its setting says.
        /// </summary>
        readonly bool _isOnlyForSwitch;

        [ImportingConstructor]
        public AutoHideTaskbarPartial(
            ITriggerLocator triggerLocator,
            INotifyWorkflowChanged notifyWorkflowChanged,
            ITaskbarVisibilityMonitor taskbarVisibilityMonitor)
            : this(triggerLocator.Locate(TriggerType.DesktopGazeAreaTrigger), notifyWorkflowChanged, taskbarVisibilityMonitor, false)
        {
        }

        /// <summary>
        /// The trigger is passed in so that subclasses can choose which desktop gaze area to wait
        /// on.
        /// </summary>
        public AutoHideTaskbarPartial(
            ITrigger trigger,
            INotifyWorkflowChanged notifyWorkflowChanged,
            ITaskbarVisibilityMonitor taskbarVisibilityMonitor,
            bool isOnlyForSwitch)
        {
            _notifyWorkflowChanged = notifyWorkflowChanged;
            _taskbarVisibilityMonitor = taskbarVisibilityMonitor;

            _autoHideTrigger = trigger;
            _nextWorkflowTrigger = new ManualTrigger<object>();
            _isOnlyForSwitch = isOnlyForSwitch;

            StartState = new DelegateState<object>("AutoHideTaskbarPartial.StartState", EnterAction);
        }

        public StateBase<object> StartState { get; }

        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            StartState.AddTransition(new Transition<object>(_nextWorkflowTrigger, nextState));
        }

        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
        }

        /// <summary>
        /// Removing the handlers here releases the references that the trigger and notifier events
        /// hold to this instance.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            base.Dispose(disposeManaged);

            LeaveAction();
        }

        private void EnterAction(object o)
        {
            // Skips when the taskbar is hidden already. With Fixation, it also skips when
            // GazeAutoHideTaskbar is off or the instance is switch-only. With Switch, it also
            // skips when SwitchAutoHideTaskbar is off. Example: Switch with the setting on and the
            // taskbar visible falls through to subscribe.
            if (!_taskbarVisibilityMonitor.IsVisible
                || (SettingsStore.Instance.GetValueOrDefault(GazeSelectionSettings.ActivationMethod) == ActivationMethod.Fixation && (!SettingsStore.Instance.GetValueOrDefault(GazeSelectionSettings.GazeAutoHideTaskbar) || _isOnlyForSwitch))
                || (SettingsStore.Instance.GetValueOrDefault(GazeSelectionSettings.ActivationMethod) == ActivationMethod.Switch && !SettingsStore.Instance.GetValueOrDefault(GazeSelectionSettings.SwitchAutoHideTaskbar)))
            {
                // Clears any subscriptions left from an earlier entry before the workflow moves
                // on.
                LeaveAction();
                _nextWorkflowTrigger.Trigger(new Nil());
                return;
            }

            _autoHideTrigger.Triggered += OnGazeInDesktopArea;
            _notifyWorkflowChanged.CurrentWorkflowChanging += OnCurrentWorkflowChanging;
        }

        private void LeaveAction()
        {
            _autoHideTrigger.Triggered -= OnGazeInDesktopArea;
            _notifyWorkflowChanged.CurrentWorkflowChanging -= OnCurrentWorkflowChanging;
        }

        /// <summary>
        /// Leaving the workflow before gaze reaches the area ends the wait without hiding the
        /// taskbar or firing next.
        /// </summary>
        private void OnCurrentWorkflowChanging(object sender, CurrentWorkflowChangingEventArgs e)
        {
            LeaveAction();
        }

        private void OnGazeInDesktopArea(object sender, TriggeredEventArgs e)
        {
            // Detaching first means repeated trigger events produce only one hide request and one
            // transition.
            LeaveAction();

            _taskbarVisibilityMonitor.RequestTaskbarVisibilityChange(false);
            _nextWorkflowTrigger.Trigger(new Nil());
        }
    }
}
