/*
 * Immutable rectangle in DIU built from a top-left point and a size. Right and Bottom are derived
 * by adding width and height. It offers an edge-exclusive and an edge-inclusive point test, and
 * conversion to a WPF Rect.
 */
using System.Windows;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public class DiuRect
    {
        private readonly DiuPoint _upperLeftCorner;
        private readonly DiuSize _size;

        public DiuRect(DiuPoint upperLeftCorner, DiuSize size)
        {
            _size = size;
            _upperLeftCorner = upperLeftCorner;
        }

        public DiuRect(double x, double y, double width, double height)
        {
            _size = new DiuSize(width, height);
            _upperLeftCorner = new DiuPoint(x, y);
        }

        public double Top
        {
            get { return _upperLeftCorner.Y; }
        }

        public double Left
        {
            get { return _upperLeftCorner.X; }
        }

        public double Bottom
        {
            get { return Top + Height; }
        }

        public double Right
        {
            get { return Left + Width; }
        }

        public double Width
        {
            get { return _size.Width; }
        }

        public double Height
        {
            get { return _size.Height; }
        }

        public bool Contains(DiuPoint point)
        {
            // Strict test: points on any edge are outside. The non-short-circuit & still evaluates
            // all four comparisons.
            return point.X < Right & point.X > Left & point.Y > Top & point.Y < Bottom;
        }

        public bool ContainsWithBorders(DiuPoint point)
        {
            // For rect (0, 0, 10, 10) and point (10, 5), this returns true while Contains returns
            // false.
            return (point.X <= Right & point.X >= Left & point.Y >= Top & point.Y <= Bottom);
        }

        public Rect ToRect()
        {
            return new Rect(Left, Top, Width, Height);
        }
    }
}
