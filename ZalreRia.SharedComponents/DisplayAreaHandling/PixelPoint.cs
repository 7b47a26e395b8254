using System;
using System.Windows;

namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    /// <summary>
    /// A point in physical screen pixels.
    /// </summary>
    public struct PixelPoint
    {
        public PixelPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public PixelPoint(Point point)
            : this((int)Math.Round(point.X), (int)Math.Round(point.Y))
        {
        }

        public int X { get; set; }

        public int Y { get; set; }

        public Point ToPoint()
        {
            return new Point(X, Y);
        }

        public DiuPoint ToDiuPoint()
        {
            return ToDiuPoint(new DiuConverter());
        }

        public DiuPoint ToDiuPoint(IDiuConverter diuConverter)
        {
            return new DiuPoint(diuConverter.ConvertPixelToDiu(X), diuConverter.ConvertPixelToDiu(Y));
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", X, Y);
        }
    }
}
