/*
 * Pulls a point toward the nearest working-bounds edge when it lies close to that edge, with a
 * linear ramp so the pull grows smoothly. Each side has an outer edge, a snap edge
 * ScalingCenterSnapMargin inside it, and a smooth-snap edge that margin times
 * SnapToSmoothSnapMarginMultiplier inside it. A point between the smooth-snap and snap edges is
 * compressed toward the outer edge, and a point at or beyond the snap edge lands on the outer
 * edge.
 */
using System;
using System.Windows;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    public class SmoothSnapCalculator
    {
        private double _snapToSmoothSnapMarginMultiplier;

        public SmoothSnapCalculator()
        {
        }

        public int ScalingCenterSnapMargin { get; set; }

        public double SnapToSmoothSnapMarginMultiplier
        {
            // Never below 1, so an unset value of 0 reads as 1, and the smooth-snap edge is never
            // closer to the outer edge than the snap edge.
            get { return Math.Max(1,_snapToSmoothSnapMarginMultiplier); }
            set
            {
                _snapToSmoothSnapMarginMultiplier = value;
            }
        }

        public DiuPoint AdjustScalingCenterToBounds(DiuPoint targetPoint, Rect workingBounds)
        {
            var scalingCenterSnapMargin = ScalingCenterSnapMargin;

            var outerLeftEdge = workingBounds.Left;
            var snapLeftEdge = outerLeftEdge + scalingCenterSnapMargin;
            var smoothSnapLeftEdge = CalculateSmoothSnapMargin(outerLeftEdge, snapLeftEdge);

            var outerRightEdge = workingBounds.Right;
            var snapRightEdge = outerRightEdge - scalingCenterSnapMargin;
            var smoothSnapRightEdge = CalculateSmoothSnapMargin(outerRightEdge, snapRightEdge);

            var outerTopEdge = workingBounds.Top;
            var snapTopEdge = outerTopEdge + scalingCenterSnapMargin;
            var smoothSnapTopEdge = CalculateSmoothSnapMargin(outerTopEdge, snapTopEdge);

            var outerBottomEdge = workingBounds.Bottom;
            var snapBottomEdge = outerBottomEdge - scalingCenterSnapMargin;
            var smoothSnapBottomEdge = CalculateSmoothSnapMargin(outerBottomEdge, snapBottomEdge);

            // Left is checked before right and top before bottom, so when the bounds are too
            // narrow for both margins, the left or top side wins.
            if (targetPoint.X < smoothSnapLeftEdge)
            {
                targetPoint.X = CalculateSmoothSnapping(outerLeftEdge, snapLeftEdge, smoothSnapLeftEdge, targetPoint.X);
            }
            else if (targetPoint.X > smoothSnapRightEdge)
            {
                targetPoint.X = CalculateSmoothSnapping(outerRightEdge, snapRightEdge, smoothSnapRightEdge, targetPoint.X);
            }

            if (targetPoint.Y < smoothSnapTopEdge)
            {
                targetPoint.Y = CalculateSmoothSnapping(outerTopEdge, snapTopEdge, smoothSnapTopEdge, targetPoint.Y);
            }
            else if (targetPoint.Y > smoothSnapBottomEdge)
            {
                targetPoint.Y = CalculateSmoothSnapping(outerBottomEdge, snapBottomEdge, smoothSnapBottomEdge, targetPoint.Y);
            }

            return targetPoint;
        }

        private static double CalculateSmoothSnapping(double outerEdge, double snapEdge, double smoothSnapEdge, double target)
        {
            // With outer 0, margin 50 and multiplier 2 (snap 50, smooth 100), a target of 75 gives
            // 0.5*(0 - 100) = -50 and a result of 50, while a target of 50 or less gives 0. With
            // multiplier 1 or margin 0, the division is by zero; the clamp turns the resulting
            // negative infinity into 0, so the point snaps straight to the outer edge.
            var snapDistance =
                Math.Min(Math.Max((target - snapEdge) / (smoothSnapEdge - snapEdge), 0), 1) *
                (outerEdge - smoothSnapEdge);

            return outerEdge - snapDistance;
        }

        private double CalculateSmoothSnapMargin(double outerEdge, double snapEdge)
        {
            return outerEdge + SnapToSmoothSnapMarginMultiplier * (snapEdge - outerEdge);
        }
    }
}
