using System;
using System.Windows;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public static class RectSubtractionExtensions
    {
        /// <summary>
        /// The part of the rect that the other rect does not cover. A strip that spans the whole
        /// height (or width) is cut off the side it lies on; a strip inside leaves the larger side.
        /// Any other overlap leaves no rectangle, so the rect is returned unchanged.
        /// </summary>
        public static Rect Subtract(this Rect rect, Rect other)
        {
            if (rect.IsEmpty || other.IsEmpty || other.Width <= 0 || other.Height <= 0 || !rect.IntersectsWith(other))
            {
                return rect;
            }

            if (other.Top <= rect.Top && other.Bottom >= rect.Bottom)
            {
                var left = new Rect(rect.Left, rect.Top, Math.Max(0, other.Left - rect.Left), rect.Height);
                var right = new Rect(Math.Min(rect.Right, other.Right), rect.Top, Math.Max(0, rect.Right - other.Right), rect.Height);
                return left.Width >= right.Width ? left : right;
            }

            if (other.Left <= rect.Left && other.Right >= rect.Right)
            {
                var top = new Rect(rect.Left, rect.Top, rect.Width, Math.Max(0, other.Top - rect.Top));
                var bottom = new Rect(rect.Left, Math.Min(rect.Bottom, other.Bottom), rect.Width, Math.Max(0, rect.Bottom - other.Bottom));
                return top.Height >= bottom.Height ? top : bottom;
            }

            return rect;
        }
    }
}
