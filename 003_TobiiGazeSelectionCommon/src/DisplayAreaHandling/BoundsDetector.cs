using System;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    /// <summary>
    /// Tells on which side of the bounds points fall. A side is reported once the given number of
    /// points in a row fall on it; before that the answer is Undetermined. Outside a corner the
    /// side the point is farther beyond wins.
    /// </summary>
    public class BoundsDetector
    {
        private readonly int _targetPointCount;
        private BoundsPosition _lastPosition = BoundsPosition.Undetermined;
        private int _pointCount;

        public BoundsDetector(int targetPointCount)
        {
            _targetPointCount = targetPointCount;
        }

        public DiuRect Bounds { get; set; }

        public BoundsPosition CheckBounds(DiuPoint point)
        {
            var position = GetPosition(point);
            _pointCount = position == _lastPosition ? _pointCount + 1 : 1;
            _lastPosition = position;
            return _pointCount >= _targetPointCount ? position : BoundsPosition.Undetermined;
        }

        private BoundsPosition GetPosition(DiuPoint point)
        {
            if (Bounds.ContainsWithBorders(point))
            {
                return BoundsPosition.Inside;
            }

            var horizontalExcess = Math.Max(Bounds.Left - point.X, point.X - Bounds.Right);
            var verticalExcess = Math.Max(Bounds.Top - point.Y, point.Y - Bounds.Bottom);
            if (verticalExcess >= horizontalExcess)
            {
                return point.Y < Bounds.Top ? BoundsPosition.Above : BoundsPosition.Below;
            }

            return point.X < Bounds.Left ? BoundsPosition.Left : BoundsPosition.Right;
        }
    }
}
