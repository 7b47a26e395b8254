using System;

namespace ZalreRia.SharedComponents.Color
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The CIE76 colour difference: the distance of the two colours in CIELAB space (sRGB, D65).
        /// About 2.3 is a just noticeable difference.
        /// </summary>
        public static double DeltaE(this System.Windows.Media.Color color, System.Windows.Media.Color other)
        {
            var lab1 = ToLab(color);
            var lab2 = ToLab(other);
            return Math.Sqrt(Math.Pow(lab1[0] - lab2[0], 2) + Math.Pow(lab1[1] - lab2[1], 2) + Math.Pow(lab1[2] - lab2[2], 2));
        }

        private static double[] ToLab(System.Windows.Media.Color color)
        {
            var r = ToLinear(color.R);
            var g = ToLinear(color.G);
            var b = ToLinear(color.B);

            var x = (0.4124 * r + 0.3576 * g + 0.1805 * b) / 0.95047;
            var y = 0.2126 * r + 0.7152 * g + 0.0722 * b;
            var z = (0.0193 * r + 0.1192 * g + 0.9505 * b) / 1.08883;

            var fx = LabF(x);
            var fy = LabF(y);
            var fz = LabF(z);
            return new[] { 116 * fy - 16, 500 * (fx - fy), 200 * (fy - fz) };
        }

        private static double ToLinear(byte channel)
        {
            var c = channel / 255.0;
            return c <= 0.04045 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4);
        }

        private static double LabF(double t)
        {
            return t > 216.0 / 24389 ? Math.Pow(t, 1.0 / 3) : (24389.0 / 27 * t + 16) / 116;
        }
    }
}
