/*
 * Simulates dragging an app window with the left mouse button held, working in display-independent
 * units. GrabAppAtDiuX presses at the top edge and pulls down to a quarter of the display height.
 * The Move methods then drag to the snap, close (bottom edge) or maximize (top edge) height, and
 * the Release methods let go there. A pressing flag links these calls: a second grab does nothing,
 * and moves or releases outside a grab are ignored. The three heights are read from the display
 * area at grab time and reused until the next grab.
 */
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Tasks.MouseClicks;
using Tobii.GazeSelection.Tasks.MouseClicks.UserInteractionTypes;
using System.ComponentModel.Composition;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class SnapOrCloseAppMouseInput : DisposableBase, ISnapOrCloseAppInput
    {
        private readonly IDisplayAreaProvider _displayAreaProvider;
        
        private readonly LeftPress _press;
        private readonly MoveCursor _move;
        private readonly LeftRelease _release;

        /// <summary>
        /// Target Y values in DIU for each outcome. They are captured at grab time, so they stay
        /// fixed for the rest of the drag even if the display area reports a new height.
        /// </summary>
        private double _maximizeHeight;
        private double _closeHeight;
        private double _snappedHeight;

        /// <summary>
        /// True between a grab and its release, and used to ignore nested presses and stray moves
        /// or releases.
        /// </summary>
        private bool _isPressing;

        public SnapOrCloseAppMouseInput(IDisplayAreaProvider displayAreaProvider) : this(new SendInputUserInteraction(), displayAreaProvider) {}
        
        /// <summary>
        /// The internal constructor accepts any IUserInteraction; the public one uses
        /// SendInputUserInteraction.
        /// </summary>
        internal SnapOrCloseAppMouseInput(IUserInteraction userInteraction, IDisplayAreaProvider displayAreaProvider)

        {
            _displayAreaProvider = displayAreaProvider;
            _press = new LeftPress(userInteraction);
            _move = new MoveCursor(userInteraction);
            _release = new LeftRelease(userInteraction);
        }

        /// <summary>
        /// Returns at once while a drag is already in progress, so a second grab cannot issue a
        /// second button press.
        /// </summary>
        public void GrabAppAtDiuX(double diuX)
        {
            if (_isPressing)
            {
                return;
            }

            _isPressing = true;

            _maximizeHeight = 0;
            _closeHeight = _displayAreaProvider.DiuHeight;
            // Example: on a display 1080 DIU tall, the snap height is 270, close is 1080 and
            // maximize is 0.
            _snappedHeight = _displayAreaProvider.DiuHeight*0.25; 

            // Presses at the very top, then moves down to the snap height, so the drag starts from
            // that height rather than from the edge.
            _press.Perform(new DiuPoint(diuX, 0));
            _move.Perform(new DiuPoint(diuX, _snappedHeight));
        }

        public void MoveToSnapAtDiuX(double diuX)
        {
            Move(diuX, _snappedHeight);
        }

        public void MoveToCloseAtDiuX(double diuX)
        {
            Move(diuX, _closeHeight);
        }

        public void MoveToMaximizeAtDiuX(double diuX)
        {
            Move(diuX, _maximizeHeight);
        }

        public void ReleaseToSnapAtDiuX(double diuX)
        {
            Release(diuX, _snappedHeight);
        }

        public void ReleaseToCloseAtDiuX(double diuX)
        {
            Release(diuX, _closeHeight);
        }

        public void ReleaseToMaximizeAtDiuX(double diuX)
        {
            Release(diuX, _maximizeHeight);
        }

        /// <summary>
        /// Cancel lets go at the snap height, the same point ReleaseToSnapAtDiuX uses.
        /// </summary>
        public void ReleaseToCancelAtDiuX(double diuX)
        {
            Release(diuX, _snappedHeight);
        }

        /// <summary>
        /// Disposes the three input actions; the null checks allow for a constructor that did not
        /// finish.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                if (_press != null)
                {
                    _press.Dispose();
                }

                if (_release != null)
                {
                    _release.Dispose();
                }

                if (_move != null)
                {
                    _move.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Ignored unless a grab is in progress.
        /// </summary>
        private void Move(double diuX, double diuY)
        {
            if (!_isPressing)
            {
                return;
            }

            _move.Perform(new DiuPoint(diuX, diuY));
        }

        /// <summary>
        /// Ignored unless a grab is in progress. Clearing the flag after the button release lets
        /// the next grab start. If the release action throws, the flag stays set and later grabs
        /// are ignored.
        /// </summary>
        private void Release(double diuX, double diuY)
        {
            if (!_isPressing)
            {
                return;
            }

            _release.Perform(new DiuPoint(diuX, diuY));
            
            _isPressing = false;
        }

    }
}
