/*
 * Turns a screen point into a scroll strategy using UI Automation. It finds the element under the
 * point, then the scrollable element for it. If that element has no scroll pattern, it returns a
 * wheel-based scrollable; otherwise it returns a pattern-based one. It returns null when nothing
 * can scroll.
 */
namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    using Tobii.QuavaRia.WindowsControl.UIAutomation;
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;

    class AutomationScrollableProvider : IScrollableProvider
    {
        /// <summary>
        /// These are the UI Automation property ids for the scroll pattern's
        /// horizontally-scrollable and vertically-scrollable flags.
        /// </summary>
        private const int HorizontallyScrollablePropertyId = 30057;
        private const int VerticallyScrollablePropertyId = 30058;

        private readonly ElementScanner scanner;

        public AutomationScrollableProvider()
        {
            scanner = new ElementScanner();
        }

        public IScrollable FromPoint(Point point)
        {
            var hitElement = scanner.GetElementFromPoint(point);

            if (hitElement == null)
                return null;

            var scrollableElement = scanner.GetScrollableElement(hitElement, point);

            if (scrollableElement == null)
                return null;

            var startElementDescription = scanner.GetDescription(scrollableElement);

            // This stays Rect.Empty if reading the cached rectangle fails, so callers may get an
            // empty area.
            var boundingRectangle = Rect.Empty;
            try
            {
                boundingRectangle = scrollableElement.CachedBoundingRectangle.ToRect();
            }
            catch (COMException) { /* Process might have been closed since last query */ }
            catch (UIAutomationException) { /* Catch any exception thrown by UIAutomation-library */ }

            var scrollPattern = scanner.GetScrollPattern(scrollableElement);

            // Without a scroll pattern, wheel messages are the fallback, even if the element would
            // report no scroll direction.
            if (scrollPattern == null)
            {
                return new WheelScrollable(startElementDescription, hitElement, boundingRectangle);
            }

            bool hScroll = false;
            bool vScroll = false;
            try
            {
                hScroll = scrollableElement.GetCurrentPropertyValue(HorizontallyScrollablePropertyId);
                vScroll = scrollableElement.GetCurrentPropertyValue(VerticallyScrollablePropertyId);
            }
            catch (Exception)
            {
                // Fall through and create automaton object even though HScroll and VScroll were never set, e.g. Internet Explorer 10 in windowed mode.
                hScroll = true;
                vScroll = true;
            }

            // A pattern element that reports neither direction gives null, unlike the wheel case
            // above.
            if (!hScroll && !vScroll)
                return null;

            return new AutomationScrollable(scrollableElement, hitElement, scrollPattern, startElementDescription, boundingRectangle);
        }
    }
}
