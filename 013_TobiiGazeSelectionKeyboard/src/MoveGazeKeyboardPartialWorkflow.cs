/*
 * A shared, MEF-exported partial workflow whose start state moves the keyboard to the opposite
 * dock side. Callers chain follow-up states onto that one start state through a success trigger
 * and a failure trigger. Entering the state runs MoveKeyboard. It fires the failure trigger when
 * no gaze type was supplied; otherwise it sets the flipped side on the gaze type and fires the
 * success trigger.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Keyboard
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "MoveGazeKeyboardPartial")]
    public class MoveGazeKeyboardPartialWorkflow : DisposableBase, IPartialWorkflow
    {
        private readonly IGazeType _gazeType;
        private readonly ManualTrigger<object> _successTrigger;
        private readonly ManualTrigger<object> _failureTrigger;

        [ImportingConstructor]
        public MoveGazeKeyboardPartialWorkflow(IGazeType gazeType)
        {
            _gazeType = gazeType;
            _successTrigger = new ManualTrigger<object>();
            _failureTrigger = new ManualTrigger<object>();
            // The state's argument is ignored; entering the state only runs MoveKeyboard.
            StartState = new DelegateState<object>(obj => MoveKeyboard());
        }

        public StateBase<object> StartState { get; private set; }

        /// <summary>
        /// Both chaining methods add transitions to the same start state, each keyed to its own
        /// trigger, so each outcome leads to its chained state.
        /// </summary>
        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            var transition = new Transition<object>(_successTrigger, nextState);
            StartState.AddTransition(transition);
        }

        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
            var transition = new Transition<object>(_failureTrigger, failureState);
            StartState.AddTransition(transition);
        }

        private void MoveKeyboard()
        {
            if (_gazeType == null)
            {
                _failureTrigger.Trigger(null);
                return;
            }

            // A stored side of Top gives Bottom. Any other stored value, Bottom included, gives
            // Top.
            var dockside = SettingsStore.Instance.GetValueOrDefault(GazeSelectionSettings.KeyboardDockside) == KeyboardDockSide.Top ? KeyboardDockSide.Bottom : KeyboardDockSide.Top;
            _gazeType.DockSide = dockside;
            _successTrigger.Trigger(null);
        }   
    }
}
