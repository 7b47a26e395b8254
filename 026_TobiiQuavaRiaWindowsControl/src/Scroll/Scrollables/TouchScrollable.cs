/*
 * Scrolls by injected touch. StartScrollSequence places the touch at the centre of the bounding
 * rectangle, and each later Scroll call sends a touch scroll of a size set by the weight.
 */
using System.Windows;
using interop.UIAutomationCore;

namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    using System.Drawing;
    using Utilities;

    class TouchScrollable : Scrollable
    {
        private readonly TouchInjectionUserInteraction _touchScroll;

        public TouchScrollable(IUIAutomationElement startElement, string description, Rect boundingRect)
            : base(description, startElement, boundingRect)
        {
            _touchScroll = new TouchInjectionUserInteraction();
        }

        public override void Scroll(double scrollWeight, bool isVertical)
        {
            // The segment does not really matter when scrolling
            var startPoint = new Point(0, 0);

            // The distance is 30 times the weight, truncated toward zero, so a weight of 0.5 gives
            // 15. The flag passed is true for horizontal scrolling.
            _touchScroll.Scroll(startPoint, (int)(30d * scrollWeight), !isVertical);
        }

        public override string ScrollMethod
        {
            get { return "Touch";  }
        }

        /// <summary>
        /// The centre coordinates are truncated to whole pixels, so a centre of (100.7, 50.2)
        /// becomes (100, 50).
        /// </summary>
        public override void StartScrollSequence()
        {
            var center = BoundingRectangle.Center();
            _touchScroll.SetPosition(new Point((int)center.X, (int)center.Y));
        }
    }
}
