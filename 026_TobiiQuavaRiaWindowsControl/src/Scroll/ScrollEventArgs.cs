/*
 * Carries the screen point at which a scroll was requested; the point is fixed when the event is
 * created.
 */
namespace Tobii.QuavaRia.WindowsControl.Scroll
{
    using System;
    using System.Windows;

    public class ScrollEventArgs : EventArgs
    {
        private readonly Point _coordinate;

        public ScrollEventArgs(Point coordinate)
        {
            _coordinate = coordinate;
        }

        public Point Coordinate
        {
            get { return _coordinate; }
        }
    }
}
