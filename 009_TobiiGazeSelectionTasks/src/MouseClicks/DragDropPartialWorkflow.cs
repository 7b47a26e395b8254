/*
 * Drives a left-button drag from one point to another as one piece of a state machine. The start
 * state built in the constructor receives a Tuple of start and end point and runs PerformActions
 * on a thread-pool task: it presses at the start, drags slowly to a small edge offset, drags
 * across for a time based on distance, approaches the end slowly, then releases twice. Callers
 * chain the next state with ChainContinuationOnSuccess, which fires when the second release
 * reports done, and ChainContinuationOnFailure, which fires when any of the four owned mouse
 * actions reports an abort.
 */
using System;
using System.Threading.Tasks;
using Tobii.GazeSelection.Common.Tasks;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Tasks.MouseClicks {
    public class DragDropPartialWorkflow : DisposableBase, IPartialWorkflow {
        /// <summary>
        /// The four actions are owned here: each is created in the constructor, watched by the
        /// chained transitions and disposed in Dispose.
        /// </summary>
        private readonly LeftPress _down;
        private readonly LeftRelease _up;
        private readonly LeftRelease _up2;
        private readonly MoveCursor _move;

        public DragDropPartialWorkflow(IUserInteraction cursor) {
            _down = new LeftPress(cursor, true);
            _move = new MoveCursor(cursor);
            _up = new LeftRelease(cursor);
            _up2 = new LeftRelease(cursor);
            // The state's payload is cast straight to Tuple<DiuPoint, DiuPoint>, so any other
            // object throws InvalidCastException when the delegate is invoked.
            StartState = new DelegateState<object>(
                "DragDropPartialWorkflow.StartState",
                obj => PerformActions((Tuple<DiuPoint, DiuPoint>) obj));
        }

        public StateBase<object> StartState { get; private set; }

        /// <summary>
        /// Success is tied to _up2 because it is the last action PerformActions performs, so the
        /// next state waits for the whole drag, including both releases.
        /// </summary>
        public void ChainContinuationOnSuccess(StateBase<object> nextState) {
            StartState.AddTransition(new Transition<object>(
                new EventTrigger<PerformingDoneEventArgs>(
                    handler => _up2.PerformingDone += handler,
                    handler => _up2.PerformingDone -= handler),
                nextState));
        }

        /// <summary>
        /// An abort from any one of the four actions leads to failureState; each call adds its own
        /// transition from StartState.
        /// </summary>
        public void ChainContinuationOnFailure(StateBase<object> failureState) {
            AddStartStateTransition(_up, failureState);
            AddStartStateTransition(_up2, failureState);
            AddStartStateTransition(_move, failureState);
            AddStartStateTransition(_down, failureState);
        }

        protected override void Dispose(bool disposeManaged) {
            if (disposeManaged) {
                if (_down != null) {
                    _down.Dispose();
                }

                if (_move != null) {
                    _up.Dispose();
                }

                if (_move != null) {
                    _up2.Dispose();
                }

                if (_move != null) {
                    _move.Dispose();
                }
            }
        }

        /// <summary>
        /// Linear blend between the two points: progress 0 gives startPoint and 1 gives endPoint,
        /// e.g. (0,0) to (100,40) at 0.25 gives (25,10); values outside 0..1 extrapolate past the
        /// ends.
        /// </summary>
        private static DiuPoint ConvexInterpolation(DiuPoint startPoint, DiuPoint endPoint, double progress) {
            var x = (1 - progress) * startPoint.X + progress * endPoint.X;
            var y = (1 - progress) * startPoint.Y + progress * endPoint.Y;
            return new DiuPoint(x, y);
        }

        private void AddStartStateTransition(MouseActionBase mouseAction, StateBase<object> failureState) {
            StartState.AddTransition(new Transition<object>(
                                                 new EventTrigger<PerformingAbortedEventArgs>(
                                                     handler => mouseAction.PerformingAborted += handler,
                                                     handler => mouseAction.PerformingAborted -= handler),
                                                 failureState));
        }

        /// <summary>
        /// Progress is measured from elapsed wall-clock time rather than counted steps, so the
        /// number of moves depends on how long each Sleep and Perform take.
        /// </summary>
        private void DragMouse(DiuPoint startPoint, DiuPoint endPoint, double dragTimeInMilliseconds) {
            var startTime = DateTime.UtcNow;
            var progress = 0.0;
            // The do-while always makes at least one move, at progress 0 (startPoint). Progress is
            // tested only after each move, so no interpolated point lies past endPoint, and the
            // final Perform lands exactly on it. A duration of 0 makes the division infinity, or
            // NaN if no time passed, and either ends the loop after one pass.
            do {
                System.Threading.Thread.Sleep(1);
                _move.Perform(ConvexInterpolation(startPoint, endPoint, progress));
                progress = (DateTime.UtcNow - startTime).TotalMilliseconds / dragTimeInMilliseconds;
            } while (progress < 1.0);

            _move.Perform(endPoint);
        }

        /// <summary>
        /// The state delegate cannot await this async void method; its outcome reaches the state
        /// machine only through the actions' PerformingDone and PerformingAborted events.
        /// </summary>
        private async void PerformActions(Tuple<DiuPoint, DiuPoint> tuple) {
            // The whole sequence runs on a thread-pool thread, so its Sleep calls and mouse
            // actions block that thread and not the one that entered the state.
            await Task.Run(() => {
                DiuPoint startPoint = tuple.Item1;
                DiuPoint endPoint = tuple.Item2;

                var xDiff = startPoint.X - endPoint.X;
                var yDiff = startPoint.Y - endPoint.Y;
                var length = Math.Sqrt(xDiff * xDiff + yDiff * yDiff);
                // The edge offset is 2 units along the line, capped at 20% of it. Length 100 gives
                // 0.02, so startEdge sits 2 units from the start and endEdge 2 units before the
                // end; length 5 gives 0.4, which is capped to 0.2. Length 0 gives infinity, so 0.2
                // applies.
                var step = Math.Min(2.0 / length, 0.2);

                // startEdge and endEdge split the line into a short opening segment, the main
                // crossing and a short closing segment.
                var startEdge = ConvexInterpolation(startPoint, endPoint, step);
                var endEdge = ConvexInterpolation(startPoint, endPoint, 1.0 - step);

                // Move to position and wait a bit.
                _down.Perform(startPoint);

                System.Threading.Thread.Sleep(50);

                //Move to gain control of the dragged element, but don't go too fast.
                DragMouse(startPoint, startEdge, 50);

                // Second pause, before the crossing drag, which lasts length/4 ms: 400 units take
                // 100 ms, while each edge segment takes a fixed 50 ms whatever the length.
                System.Threading.Thread.Sleep(50);

                // Move across
                DragMouse(startEdge, endEdge, length/4.0);

                // Final slow approach to endPoint, matching the opening edge segment.
                DragMouse(endEdge, endPoint, 50);

                // Holds 150 ms at the target before releasing; both releases are sent at endPoint,
                // and only the second one's PerformingDone advances the workflow.
                System.Threading.Thread.Sleep(150);
                // Release
                _up.Perform(endPoint);
                // Just send another up for good measure, release twice should not hurt.
                _up2.Perform(endPoint);
            });
        }
    }
}
