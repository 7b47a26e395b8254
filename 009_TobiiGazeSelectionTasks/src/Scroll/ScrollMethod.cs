/*
 * Turns gaze samples into scroll steps around a start point. StartScrolling subscribes to
 * coordinate updates and turns scroll mode on; StopScrolling, which Dispose also runs, undoes
 * both. Each sample inside the work area is checked against the dead zone, which picks the scroll
 * axis through a small transition table. The gaze distance from the start point along that axis
 * sets the direction and size of a step, and the step is queued on a pool thread.
 */
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Win8;
using Tobii.GazeSelection.Tasks.MouseClicks;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Tasks.Scroll
{
    public class ScrollMethod : DisposableBase
    {
        /// <summary>
        /// The axis being scrolled; None means the gaze rests in the dead zone and nothing is sent.
        /// </summary>
        private enum ScrollDirection
        {
            None,
            Vertical,
            Horizontal
        }
        private const int TargetPointCount = 1;

        private readonly BoundsDetector _deadZoneBoundsDetector = new BoundsDetector(TargetPointCount);
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly IUserInteraction _userInteraction;
        private readonly IDisplayAreaProvider _displayAreaProvider;
        private ScrollDirection _currentDirection = ScrollDirection.None;
        /// <summary>
        /// An axis can only be left by going back to None. Gaze drifting from above the dead zone
        /// to its side keeps scrolling vertically until it re-enters the zone.
        /// </summary>
        private readonly IDictionary<ScrollDirection, ScrollDirection[]> _scrollDirectionAllowedTransitions =
            new Dictionary<ScrollDirection, ScrollDirection[]>
            {
                {ScrollDirection.None, new[] {ScrollDirection.Vertical, ScrollDirection.Horizontal}},
                {ScrollDirection.Vertical, new[] {ScrollDirection.None}},
                {ScrollDirection.Horizontal, new[] {ScrollDirection.None}}
            };

        public ScrollMethod(ICoordinateProvider coordinateProvider, IUserInteraction userInteraction, IDisplayAreaProvider displayAreaProvider, DiuRect deadZone, DiuRect workArea)
        {
            _coordinateProvider = coordinateProvider;
            _userInteraction = userInteraction;
            _displayAreaProvider = displayAreaProvider;
            DeadZone = deadZone;
            WorkArea = workArea;
        }

        /// <summary>
        /// The reference for gaze deltas and the point passed to each Scroll call.
        /// </summary>
        public DiuPoint StartScrollPoint { get; set; }

        public DiuRect WorkArea { get; set; }

        /// <summary>
        /// Reads and writes go straight to the detector, so a change applies from the next sample.
        /// </summary>
        public DiuRect DeadZone { get { return _deadZoneBoundsDetector.Bounds; } set { _deadZoneBoundsDetector.Bounds = value; } }

        public void StartScrolling(DiuPoint startScrollPoint)
        {
            StartScrollPoint = startScrollPoint;
            _coordinateProvider.CoordinateChanged += CoordinateChangedHandler;
            _userInteraction.IsScrollMode = true;
        }

        public void StopScrolling()
        {
            _coordinateProvider.CoordinateChanged -= CoordinateChangedHandler;
            _userInteraction.IsScrollMode = false;
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                StopScrolling();
            }
        }

        /// <summary>
        /// The result grows by a factor of 1.3 for each fifth of the dead zone size beyond half of
        /// it, truncated to int. With size 100 (step 20), a delta of 50 gives 1, 110 gives 1.3^3 ≈
        /// 2.2, so 2, and 30 gives about 0.77, so 0.
        /// </summary>
        private static int GetAmplitude(double gazeDelta, double deadZoneSize)
        {
            var step = deadZoneSize * 0.2;
            var relativeGazeDelta = (System.Math.Abs(gazeDelta) - deadZoneSize / 2) / step;
            return (int) System.Math.Pow(1.3, relativeGazeDelta);
        }

        private bool IsLauncherVisible()
        {
            return MetroHelper.Instance.IsImmersiveLauncherVisibleOnScreen(_displayAreaProvider.PixelBounds);
        }

        private void CoordinateChangedHandler(object sender, CoordinateChangedEventArgs e)
        {
            if (!WorkArea.Contains(e.Coordinate))
            {
                // Ignore if coordinate is outside work area
                return;
            }

            // The direction must be updated first, because the delta and the dead zone size are
            // both taken along the resulting axis.
            UpdateScrollDirection(_deadZoneBoundsDetector.CheckBounds(e.Coordinate));
            var gazeDelta = GetGazeDelta(_currentDirection, e.Coordinate);
            var sign = System.Math.Sign(gazeDelta);
            var deadZoneSize = GetDeadZoneSize(_currentDirection);
            var amplitude = GetAmplitude(gazeDelta, deadZoneSize);
            var scrollDelta = sign * amplitude;

            // With no axis active, the values above go unused and nothing scrolls.
            if (_currentDirection == ScrollDirection.None)
            {
                return;
            }

            // The scroll runs on a pool thread, so calls from successive samples may overlap or
            // finish out of order. The current direction is read when the task is queued, not when
            // it runs.
            var isHorizontal = _currentDirection == ScrollDirection.Horizontal;
            Task.Run(() =>
                {
                    _userInteraction.Scroll(StartScrollPoint, scrollDelta, isHorizontal);
                });
        }

        private void UpdateScrollDirection(BoundsPosition newPosition)
        {
            // Update scroll direction
            var newDirection = _currentDirection;
            // Any position other than these keeps the current direction.
            if (newPosition == BoundsPosition.Above || newPosition == BoundsPosition.Below)
            {
                newDirection = ScrollDirection.Vertical;
            }
            else if (newPosition == BoundsPosition.Left || newPosition == BoundsPosition.Right)
            {
                newDirection = ScrollDirection.Horizontal;
            }
            else if (newPosition == BoundsPosition.Inside)
            {
                newDirection = ScrollDirection.None;
            }

            // While the immersive launcher is visible, any change is accepted, bypassing the
            // table.
            if (IsLauncherVisible() || _scrollDirectionAllowedTransitions[_currentDirection].Contains(newDirection))
            {
                _currentDirection = newDirection;
            }
        }

        /// <summary>
        /// Positive means up for vertical and right for horizontal. For example, start (100,100)
        /// and gaze (100,40) give 60.
        /// </summary>
        private double GetGazeDelta(ScrollDirection direction, DiuPoint coordinate)
        {
            if (direction == ScrollDirection.Vertical)
            {
                return StartScrollPoint.Y - coordinate.Y;
            }
            if (direction == ScrollDirection.Horizontal)
            {
                return coordinate.X - StartScrollPoint.X;
            }
            return 0;
        }

        /// <summary>
        /// With a 200×100 zone, both axes give a size of 100.
        /// </summary>
        private double GetDeadZoneSize(ScrollDirection direction)
        {
            if (direction == ScrollDirection.Vertical)
            {
                return _deadZoneBoundsDetector.Bounds.Height;
            }
            if (direction == ScrollDirection.Horizontal)
            {
                return _deadZoneBoundsDetector.Bounds.Width / 2;
            }
            return 0;
        }
    }
}
