using System.Windows;

namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    public static class RectExtensions
    {
        public static Point Center(this Rect rect)
        {
            return new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }
    }
}
