/*
 * A state-machine fragment that hides the gaze keyboard when it is entered. Its start state runs
 * HideKeyboard. That method fires the failure trigger when no IGazeType was supplied, and
 * otherwise stops typing and fires the success trigger. The two Chain methods attach transitions
 * on those triggers to the start state, so they need to be called before the state is entered for
 * either outcome to lead anywhere.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Keyboard
{
    /// <summary>
    /// Shared policy makes the container hand the same instance to every importer, so both chained
    /// transitions accumulate on one StartState.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (IPartialWorkflow))]
    [ExportMetadata("Id", "CloseGazeKeyboardPartial")]
    public class CloseGazeKeyboardPartialWorkflow : DisposableBase, IPartialWorkflow
    {
        private readonly IGazeType _gazeType;
        private readonly ManualTrigger<object> _successTrigger;
        private readonly ManualTrigger<object> _failureTrigger;

        [ImportingConstructor]
        public CloseGazeKeyboardPartialWorkflow(IGazeType gazeType)
        {
            _gazeType = gazeType;
            _successTrigger = new ManualTrigger<object>();
            _failureTrigger = new ManualTrigger<object>();

            StartState = new DelegateState<object>(obj => HideKeyboard());
        }

        public StateBase<object> StartState { get; private set; }

        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            // NOTE!!!
            // partial state machines should ONLY have one endstate for success!
            var successTransition = new Transition<object>(_successTrigger, nextState);
            StartState.AddTransition(successTransition);
        }

        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
            var failureTransition = new Transition<object>(_failureTrigger, failureState);
            StartState.AddTransition(failureTransition);
        }

        private void HideKeyboard()
        {
            // A missing gaze type is reported through the failure transition instead of throwing.
            if (_gazeType == null)
            {
                _failureTrigger.Trigger(null);
            }
            else
            {
                _gazeType.StopTyping();
                _successTrigger.Trigger(null);
            }
        }
    }
}
