namespace Tobii.EyeTracking.Utilities
{
    /// <summary>
    /// A rectangle given by its top left corner and its size.
    /// </summary>
    public class Rect
    {
        public Rect(double x, double y, double width, double height) {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Width { get; private set; }

        public double Height { get; private set; }
    }
}
