/*
 * Scrolls an element by sending mouse-wheel amounts through CursorUtilities rather than automation
 * commands. Each call turns the scroll weight into one wheel amount for the chosen axis.
 */
using Tobii.QuavaRia.PlatformServices.Win32;

namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    /// <summary>
    /// Scrollable that scrolls using mouse events.
    /// </summary>
    internal class WheelScrollable : Scrollable
    {
        public WheelScrollable(
            string description,
            interop.UIAutomationCore.IUIAutomationElement startElement,
            System.Windows.Rect boundingRect)
            : base(description, startElement, boundingRect)
        { }

        public override void Scroll(double scrollWeight, bool isVertical)
        {
            // 120 is one Win32 wheel notch; weight 0.5 vertical gives (int)(-60) * 1 = -60, and
            // horizontal flips the sign to 60.
            var actions = (int)(120 * -scrollWeight) * (isVertical ? 1 : -1);

            CursorUtilities.Wheel(actions, !isVertical);
        }

        public override string ScrollMethod
        {
            get { return "Wheel"; }
        }
    }
}
