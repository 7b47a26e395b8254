/*
 * Extension methods that test whether a point or a rectangle lies inside a display area. Each
 * builds a WPF Rect from the area's DIU left, top, width and height and delegates the test to that
 * Rect.
 */
using System.Windows;
using System.Windows.Forms;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public static class AreaProviderExtensions
    {
        public static bool Contains(this IDisplayAreaProvider area, DiuPoint point)
        {
            var rect = new Rect(area.DiuLeft, area.DiuTop, area.DiuWidth, area.DiuHeight);
            // WPF Rect.Contains counts the edges as inside. On a 100-wide area at left 0, a point
            // with X 100 is contained.
            return rect.Contains(point.AsPoint());
        }

        public static bool Contains(this IDisplayAreaProvider area, Rect otherRect)
        {
            var rect = new Rect(area.DiuLeft, area.DiuTop, area.DiuWidth, area.DiuHeight);
            return rect.Contains(otherRect);
        }
    }
}
