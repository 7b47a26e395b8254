using System.Windows;

namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    /// <summary>
    /// A point in display independent units (1/96 inch).
    /// </summary>
    public struct DiuPoint
    {
        public DiuPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public DiuPoint(Point point)
            : this(point.X, point.Y)
        {
        }

        public double X { get; set; }

        public double Y { get; set; }

        public Point AsPoint()
        {
            return new Point(X, Y);
        }

        public PixelPoint ToPixelPoint()
        {
            return ToPixelPoint(new DiuConverter());
        }

        public PixelPoint ToPixelPoint(IDiuConverter diuConverter)
        {
            return new PixelPoint((int)System.Math.Round(diuConverter.ConvertDiuToPixel(X)), (int)System.Math.Round(diuConverter.ConvertDiuToPixel(Y)));
        }

        public static DiuVector operator -(DiuPoint point1, DiuPoint point2)
        {
            return new DiuVector(point1.X - point2.X, point1.Y - point2.Y);
        }

        public static DiuPoint operator +(DiuPoint point, DiuVector vector)
        {
            return new DiuPoint(point.X + vector.X, point.Y + vector.Y);
        }

        public static bool operator ==(DiuPoint point1, DiuPoint point2)
        {
            return point1.X.Equals(point2.X) && point1.Y.Equals(point2.Y);
        }

        public static bool operator !=(DiuPoint point1, DiuPoint point2)
        {
            return !(point1 == point2);
        }

        public override bool Equals(object obj)
        {
            return obj is DiuPoint && this == (DiuPoint)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ Y.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", X, Y);
        }
    }
}
