/*
 * Base scroll strategy that holds the element description, the start element and the bounding
 * rectangle; its Scroll and StartScrollSequence do nothing, so subclasses supply the behaviour.
 */
namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    using interop.UIAutomationCore;
    using System.Windows;

    public class Scrollable : IScrollable
    {
        public Scrollable(string description, 
            IUIAutomationElement startElement,
            Rect boundingRectangle)
        {
            this.BoundingRectangle = boundingRectangle;
            this.Description = description;
            this.StartElement = startElement;
        }

        public IUIAutomationElement StartElement { get; protected set; }

        /// <summary>
        /// Two scrollables count as equal when their rectangles match, whatever their type or
        /// element; a null argument throws.
        /// </summary>
        public virtual bool Equals(IScrollable scrollable)
        {
            return this.BoundingRectangle.Equals(scrollable.BoundingRectangle);
        }

        public virtual Rect BoundingRectangle { get; protected set; }

        public virtual void Scroll(double scrollWeight, bool isVertical)
        {
        }

        /// <summary>
        /// This always reports true, and the setter discards its value, unless a subclass overrides
        /// both.
        /// </summary>
        public virtual bool HasHorizontalScroll
        {
            get { return true; }
            protected set { }
        }

        public virtual bool HasVerticalScroll
        {
            get { return true; }
            protected set { }
        }

        /// <summary>
        /// The base class shows "-"; subclasses return their own label, such as Touch.
        /// </summary>
        public virtual string ScrollMethod
        {
            get { return "-"; }
        }

        public virtual string Description
        {
            get;
            private set;
        }

        public virtual void StartScrollSequence()
        {
        }
    }
}
