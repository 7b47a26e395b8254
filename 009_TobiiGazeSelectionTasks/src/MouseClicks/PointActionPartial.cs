using Tobii.GazeSelection.Common.Mouse;
using Tobii.GazeSelection.Common.Tasks;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Tasks.MouseClicks {
    /// <summary>
    /// A workflow step that performs a point action at the point the previous step selected (the
    /// cursor position when it hands on no point). It succeeds with the point the action was done
    /// at and fails when the action aborts.
    /// </summary>
    public class PointActionPartial : DisposableBase, IPartialWorkflow {
        private readonly IPointAction _action;

        public PointActionPartial(IPointAction action) {
            _action = action;
            StartState = new DelegateState<object>("PointActionPartial.StartState", obj => _action.Perform(ToPoint(obj)));
        }

        public StateBase<object> StartState { get; private set; }

        public void ChainContinuationOnSuccess(StateBase<object> nextState) {
            StartState.AddTransition(new Transition<object>(
                new EventTrigger<PerformingDoneEventArgs, object>(
                    handler => _action.PerformingDone += handler,
                    handler => _action.PerformingDone -= handler,
                    args => args.PerformingLocation),
                nextState));
        }

        public void ChainContinuationOnFailure(StateBase<object> failureState) {
            StartState.AddTransition(new Transition<object>(
                new EventTrigger<PerformingAbortedEventArgs, object>(
                    handler => _action.PerformingAborted += handler,
                    handler => _action.PerformingAborted -= handler,
                    args => new Nil()),
                failureState));
        }

        protected override void Dispose(bool disposeManaged) {
            var disposable = _action as System.IDisposable;
            if (disposeManaged && disposable != null) {
                disposable.Dispose();
            }
        }

        private static DiuPoint ToPoint(object data) {
            return data is DiuPoint ? (DiuPoint)data : CursorUtils.CurrentCursorPosition().ToDiuPoint();
        }
    }
}
