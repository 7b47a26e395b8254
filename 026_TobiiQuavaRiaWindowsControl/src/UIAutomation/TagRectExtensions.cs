using System.Windows;
using interop.UIAutomationCore;

namespace Tobii.QuavaRia.WindowsControl.UIAutomation
{
    /// <summary>
    /// Conversion of UI Automation's rectangles.
    /// </summary>
    public static class TagRectExtensions
    {
        /// <summary>
        /// Converts a native rectangle (edges) to a Rect (position and size).
        /// </summary>
        public static Rect ToRect(this tagRECT rect)
        {
            return new Rect(rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top);
        }
    }
}
