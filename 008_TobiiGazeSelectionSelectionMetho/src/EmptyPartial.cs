/*
 * A MEF-exported workflow step that does no work of its own. When its start state's delegate runs,
 * it fires a private ManualTrigger with a null value. The transition that
 * ChainContinuationOnSuccess adds follows that same trigger, so control passes straight on to the
 * next state.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.Common.Triggers;

namespace Tobii.GazeSelection.SelectionMethods
{
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "EmptyPartial")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EmptyPartial : IPartialWorkflow
    {
        private readonly ManualTrigger _automaticSuccessTrigger;
        
        [ImportingConstructor]
        public EmptyPartial()
        {
            _automaticSuccessTrigger = new ManualTrigger();

            StartState = new DelegateState<object>("EmptyPartial.StartState", o => _automaticSuccessTrigger.Trigger(null));
        }

        public StateBase<object> StartState { get; private set; }

        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            var transition = new Transition<object>(_automaticSuccessTrigger, nextState);

            StartState.AddTransition(transition);
        }

        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
        }
    }
}
