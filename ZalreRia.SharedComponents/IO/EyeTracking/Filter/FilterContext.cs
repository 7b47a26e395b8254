using System;
using System.Drawing;

namespace ZalreRia.SharedComponents.IO.EyeTracking.Filter
{
    /// <summary>
    /// The screen geometry the gaze filters work in: how many pixels one degree of visual angle
    /// covers on the eye-tracked screen, seen from the usual viewing distance.
    /// </summary>
    public static class FilterContext
    {
        /// <summary>
        /// Distance from the eyes to the screen, in millimetres, that the angles are reckoned at.
        /// </summary>
        public const double ViewingDistanceInMillimeters = 650;

        private static double _pixelsPerDegree = 40;

        public static double PixelsPerDegree
        {
            get { return _pixelsPerDegree; }
        }

        /// <summary>
        /// Recalculates PixelsPerDegree from the screen's bounds in pixels and its physical size in
        /// millimetres. A screen of unknown size (zero or negative) keeps the earlier value.
        /// </summary>
        public static double CalculatePixelsPerDegree(Rectangle screenBounds, System.Windows.Size displaySizeInMillimeters)
        {
            if (screenBounds.Width > 0 && displaySizeInMillimeters.Width > 0)
            {
                var pixelsPerMillimeter = screenBounds.Width / displaySizeInMillimeters.Width;
                var millimetersPerDegree = 2 * ViewingDistanceInMillimeters * Math.Tan(Math.PI / 360);
                _pixelsPerDegree = pixelsPerMillimeter * millimetersPerDegree;
            }

            return _pixelsPerDegree;
        }
    }
}
