/*
 * Converts the integer Bounds of a Windows Forms screen, or of an IScreen, into a WPF Rect with
 * the same origin and size. The values are copied unchanged, with no DPI or unit conversion.
 */
using System.Windows.Forms;
using System.Windows;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public static class ScreenExtensions
    {
        public static Rect ToBoundsRect(this Screen screen)
        {
            var rect = screen.Bounds;
            return new Rect(new Point(rect.Left, rect.Top),
                            new Size(rect.Width, rect.Height));
        }

        public static Rect ToBoundsRect(this IScreen screen)
        {
            var rect = screen.Bounds;
            return new Rect(new Point(rect.Left, rect.Top),
                            new Size(rect.Width, rect.Height));
        }
    }
}
