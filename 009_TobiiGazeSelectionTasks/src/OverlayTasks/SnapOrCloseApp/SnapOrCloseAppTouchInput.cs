/*
 * Plays a simulated single-finger touch drag that grabs an app at the top edge of the screen and
 * drops it at a snap, maximize or close height. GrabAppAtDiuX puts the finger down at y 0 and
 * queues a move to the snap height. Later Move and Release calls chain from the last queued
 * position, and a release lifts the finger and stops the player once pending actions finish. X
 * positions arrive in DIU and are converted to pixels, and the three heights are computed once per
 * grab.
 */
using System;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Tasks.Touch;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class SnapOrCloseAppTouchInput : ISnapOrCloseAppInput
    {
        private readonly IDiuConverter _diuConverter;
        private readonly IDisplayAreaProvider _displayAreaProvider;
        private readonly ITouchPlayer _touchPlayer;

        /// <summary>
        /// Pixel heights of the three drop zones, set on each grab and used by every later move and
        /// release.
        /// </summary>
        private int _maximizeHeight;
        private int _closeHeight;
        private int _snapHeight;
        private bool _isActive;
        private PixelPoint _lastQueuedPosition;

        /// <summary>
        /// The default touch player has HoldWhileIdle set, uses identifier 1 and refreshes every 10
        /// ms, and DIU conversion uses the screen DPI provider.
        /// </summary>
        public SnapOrCloseAppTouchInput(IDisplayAreaProvider displayAreaProvider)
            : this(new TouchPlayer
            {
                HoldWhileIdle = true,
                Identifier = 1,
                RefreshInterval = TimeSpan.FromMilliseconds(10)
            },
                  new DiuConverter(ScreenDpiProvider.Instance),
                  displayAreaProvider)
        {
        }

        internal SnapOrCloseAppTouchInput(ITouchPlayer touchPlayer, IDiuConverter diuConverter, IDisplayAreaProvider displayAreaProvider)
        {
            _touchPlayer = touchPlayer;
            _diuConverter = diuConverter;
            _displayAreaProvider = displayAreaProvider;
        }

        public void GrabAppAtDiuX(double diuX)
        {
            // A second grab is ignored while a drag is active or the player is still running.
            if (_isActive || _touchPlayer.Started)
            {
                return;
            }

            _isActive = true;

            // Maximize is 10 DIU from the top, close is 10 DIU above the bottom and snap is 55% of
            // the way down. For example, a height of 768 DIU gives 10, 758 and 422.4, each
            // converted to pixels.
            _maximizeHeight = ConvertDiuToPixel(10);
            _closeHeight = ConvertDiuToPixel(_displayAreaProvider.DiuHeight - 10);
            _snapHeight = ConvertDiuToPixel(_displayAreaProvider.DiuHeight * 0.55);

            PixelPoint initialTouchedPoint = new PixelPoint(ConvertDiuToPixel(diuX), 0);
            PixelPoint snapPoint = new PixelPoint(initialTouchedPoint.X, _snapHeight);

            Touchdown touchdown = new Touchdown
            {
                TargetPoint = initialTouchedPoint
            };

            Move move = new Move
            {
                Start = initialTouchedPoint,
                End = snapPoint
            };

            // Every later move starts from this queued point rather than the finger's actual
            // position, so the queued segments join end to end.
            _lastQueuedPosition = snapPoint;

            _touchPlayer.EnqueueAction(touchdown);
            _touchPlayer.EnqueueAction(move);
            _touchPlayer.StartPlayer();
        }

        public void MoveToSnapAtDiuX(double diuX)
        {
            Move(new PixelPoint(ConvertDiuToPixel(diuX), _snapHeight));
        }

        public void MoveToMaximizeAtDiuX(double diuX)
        {
            Move(new PixelPoint(ConvertDiuToPixel(diuX), _maximizeHeight));
        }

        public void MoveToCloseAtDiuX(double diuX)
        {
            Move(new PixelPoint(ConvertDiuToPixel(diuX), _closeHeight));
        }

        public void ReleaseToSnapAtDiuX(double diuX)
        {
            Release(new PixelPoint(ConvertDiuToPixel(diuX), _snapHeight));
        }

        public void ReleaseToMaximizeAtDiuX(double diuX)
        {
            Release(new PixelPoint(ConvertDiuToPixel(diuX), _maximizeHeight));
        }

        public void ReleaseToCloseAtDiuX(double diuX)
        {
            Release(new PixelPoint(ConvertDiuToPixel(diuX), _closeHeight));
        }

        /// <summary>
        /// Cancel lifts the finger at the snap height, the same point as a snap release.
        /// </summary>
        public void ReleaseToCancelAtDiuX(double diuX)
        {
            Release(new PixelPoint(ConvertDiuToPixel(diuX), _snapHeight));
        }

        private void Move(PixelPoint target)
        {
            // Moves and releases do nothing before a grab or after the player has stopped.
            if (!_isActive || !_touchPlayer.Started)
            {
                return;
            }

            Move move = new Move
            {
                Start = _lastQueuedPosition,
                End = target
            };

            _lastQueuedPosition = target;

            _touchPlayer.EnqueueAction(move);
        }

        private void Release(PixelPoint releasePoint)
        {
            if (!_isActive || !_touchPlayer.Started)
            {
                return;
            }

            // Queue a move to the release point before lifting, so the finger slides there instead
            // of jumping.
            Move(releasePoint);

            LiftUp lift = new LiftUp
            {
                TargetPoint = releasePoint
            };

            _lastQueuedPosition = releasePoint;

            _touchPlayer.EnqueueAction(lift);
            // Stop only after the queued actions have played. Clearing _isActive lets the next
            // grab proceed once the player no longer reports Started.
            _touchPlayer.FinishPendingActionsAndStop();

            _isActive = false;
        }

        private int ConvertDiuToPixel(double x)
        {
            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 422.5 gives 422
            // and 423.5 gives 424.
            return Convert.ToInt32(_diuConverter.ConvertDiuToPixel(x));
        }
    }
}
