namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    /// <summary>
    /// A displacement in display independent units, the difference of two DiuPoints.
    /// </summary>
    public struct DiuVector
    {
        public DiuVector(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public static DiuVector operator *(double scalar, DiuVector vector)
        {
            return new DiuVector(scalar * vector.X, scalar * vector.Y);
        }

        public static DiuVector operator *(DiuVector vector, double scalar)
        {
            return scalar * vector;
        }

        public static DiuVector operator /(DiuVector vector, double scalar)
        {
            return new DiuVector(vector.X / scalar, vector.Y / scalar);
        }
    }
}
