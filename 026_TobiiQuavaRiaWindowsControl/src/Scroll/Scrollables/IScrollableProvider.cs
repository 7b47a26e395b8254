using System.Windows;

namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    /// <summary>
    /// Finds what can be scrolled at a screen point.
    /// </summary>
    internal interface IScrollableProvider
    {
        /// <summary>
        /// Gets the scrollable at a point in pixels, or null where nothing scrolls.
        /// </summary>
        IScrollable FromPoint(Point point);
    }
}
