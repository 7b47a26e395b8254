namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    using System;
    using System.Windows;

    /// <summary>
    /// Point and rectangle helpers the overlay geometry mappings build their areas with.
    /// </summary>
    public static class GeometryExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// The point moved by the given offsets.
        /// </summary>
        public static Point WithOffset(this Point point, double xOffset, double yOffset)
        {
            return new Point(point.X + xOffset, point.Y + yOffset);
        }

        /// <summary>
        /// The rectangle inset by the padding on every side; a negative padding inflates it.
        /// </summary>
        public static Rect WithPadding(this Rect rect, double padding)
        {
            return rect.WithPadding(padding, padding);
        }

        /// <summary>
        /// The rectangle inset by the horizontal padding on the left and right and the vertical
        /// padding on the top and bottom. A padding larger than half the size gives a zero size.
        /// </summary>
        public static Rect WithPadding(this Rect rect, double horizontalPadding, double verticalPadding)
        {
            return new Rect(
                rect.Left + horizontalPadding,
                rect.Top + verticalPadding,
                Math.Max(0, rect.Width - 2 * horizontalPadding),
                Math.Max(0, rect.Height - 2 * verticalPadding));
        }

        /// <summary>
        /// The point rounded to whole units, so edges built from it fall on whole pixels.
        /// </summary>
        public static Point Snap(this Point point)
        {
            return new Point(Math.Round(point.X), Math.Round(point.Y));
        }

        /// <summary>
        /// The rectangle with its edges rounded to whole units.
        /// </summary>
        public static Rect Snap(this Rect rect)
        {
            return new Rect(rect.TopLeft.Snap(), rect.BottomRight.Snap());
        }

        /// <summary>
        /// The corners as a clockwise polygon, starting at the top left.
        /// </summary>
        public static Point[] ToPoints(this Rect rect)
        {
            return new[] { rect.TopLeft, rect.TopRight, rect.BottomRight, rect.BottomLeft };
        }

        /// <summary>
        /// Splits the rectangle into an upper part holding the given fraction of its height and
        /// the lower part below it.
        /// </summary>
        public static Tuple<Rect, Rect> SplitVertical(this Rect rect, double fraction)
        {
            var upperHeight = rect.Height * fraction;
            return Tuple.Create(
                new Rect(rect.Left, rect.Top, rect.Width, upperHeight),
                new Rect(rect.Left, rect.Top + upperHeight, rect.Width, rect.Height - upperHeight));
        }

        #endregion Public Methods and Operators
    }
}
