using System.Windows;

namespace Tobii.QuavaRia.WindowsControl.Utilities
{
    /// <summary>
    /// Point helpers on a WPF Rect. An empty Rect has infinite position and negative infinite size,
    /// so the results are not meaningful for it.
    /// </summary>
    public static class RectExtensions
    {
        /// <summary>
        /// Calculate the center point of the supplied Rect 
        /// </summary>
        public static Point Center(this Rect instance)
        {
            // For example, a Rect at (10,20) of size 100x40 has its center at (60,40).
            return new Point(instance.Left + (instance.Width / 2), instance.Top + (instance.Height / 2));
        }

        /// <summary>
        /// Calculate the top center point of the supplied Rect 
        /// </summary>
        public static Point TopCenter(this Rect instance)
        {
            // The same Rect gives (60,20) here and (60,60) for BottomCenter.
            return new Point(instance.Left + (instance.Width / 2), instance.Top);
        }

        /// <summary>
        /// Calculate the bottom center point of the supplied Rect 
        /// </summary>
        public static Point BottomCenter(this Rect instance)
        {
            return new Point(instance.Left + (instance.Width / 2), instance.Bottom);
        }

        /// <summary>
        /// Calculate the left center point of the supplied Rect 
        /// </summary>
        public static Point LeftCenter(this Rect instance)
        {
            // The same Rect gives (10,40) here and (110,40) for RightCenter.
            return new Point(instance.Left, instance.Top + (instance.Height / 2));
        }

        /// <summary>
        /// Calculate the right center point of the supplied Rect 
        /// </summary>
        public static Point RightCenter(this Rect instance)
        {
            return new Point(instance.Right, instance.Top + (instance.Height / 2));
        }

        /// <summary>
        /// Determine whether or not the supplied rect is similar to the instance rect
        /// </summary>
        public static bool IsSimilarTo(this Rect instance, Rect rect)
        {
            // The comparison is per component with a tolerance from DoubleUtils, not exact
            // equality, so tiny rounding differences from layout still count as similar.
            return DoubleUtils.AreClose(instance.X, rect.X) && DoubleUtils.AreClose(instance.Y, rect.Y) &&
                DoubleUtils.AreClose(instance.Width, rect.Width) && DoubleUtils.AreClose(instance.Height, rect.Height);
        }
    }
}
