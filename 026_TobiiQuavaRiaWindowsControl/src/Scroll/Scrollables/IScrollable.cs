using System.Windows;

namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    /// <summary>
    /// A screen area that can be scrolled, and the way it is scrolled.
    /// </summary>
    public interface IScrollable
    {
        Rect BoundingRectangle { get; }

        bool HasHorizontalScroll { get; }

        bool HasVerticalScroll { get; }

        string ScrollMethod { get; }

        string Description { get; }

        bool Equals(IScrollable scrollable);

        void Scroll(double scrollWeight, bool isVertical);

        void StartScrollSequence();
    }
}
