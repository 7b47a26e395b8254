/*
 * Carries the data for a change of the scrollable under the cursor: the cursor point, whether that
 * scrollable's window is in front, and the scrollable itself. All three are set once in the
 * constructor and are only readable afterwards. Empty stands for "no scrollable" and is what the
 * scanner raises when it drops its active scrollable.
 */
using System;
using System.Windows;

namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    /// <summary>
    /// Event args for changes to the active scrollable.
    /// </summary>
    public sealed class ActiveScrollableChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates an empty ActiveScrollableChangedEventArgs instance.
        /// </summary>
        public static ActiveScrollableChangedEventArgs Empty
        {
            // A new instance is built on every get, holding point (0,0), false and a null
            // Scrollable; subscribers detect a cleared state by testing Scrollable for null.
            get { return new ActiveScrollableChangedEventArgs(default(Point), false, null); }
        }

        /// <summary>
        /// Gets the cursor position given in display coordinates.
        /// </summary>
        /// <remarks>
        /// Since this class relates to scroll gestures, we can use point as cursor measure here.
        /// </remarks>
        public Point CursorPoint { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the window containing the scrollable is in the foreground.
        /// </summary>
        public bool IsInForeground { get; private set; }

        /// <summary>
        /// Gets the scrollable and its capabilities given in display coordinates.
        /// </summary>
        public IScrollable Scrollable { get; private set; }

        /// <summary>
        /// Initializes a new instance of the ActiveScrollableChangedEventArgs class.
        /// </summary>
        /// <param name="cursorPoint">The point where the cursor is located.</param>
        /// <param name="isInForeground">A value indicating whether the window containing the scrollable is in the foreground.</param>
        /// <param name="scrollable">The scrollable.</param>
        public ActiveScrollableChangedEventArgs(
            Point cursorPoint,
            bool isInForeground,
            IScrollable scrollable)
        {
            CursorPoint = cursorPoint;
            IsInForeground = isInForeground;
            Scrollable = scrollable;
        }
    }
}
