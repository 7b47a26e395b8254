using System;

namespace Tobii.QuavaRia.WindowsControl.Utilities
{
    /// <summary>
    /// Comparison of doubles within rounding error.
    /// </summary>
    public static class DoubleUtils
    {
        private const double Epsilon = 2.2204460492503131e-016;

        /// <summary>
        /// Tells whether two values are equal but for rounding error.
        /// </summary>
        public static bool AreClose(double value1, double value2)
        {
            if (value1 == value2)
            {
                return true;
            }

            double tolerance = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * Epsilon;
            double delta = value1 - value2;
            return -tolerance < delta && tolerance > delta;
        }
    }
}
