using System;
using System.Windows;
using Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters;

namespace Tobii.QuavaRia.Server.Tests
{
    /// <summary>
    /// A 1000 x 1000 pixel screen for the gaze filters, at the server's 38.5 pixels per degree.
    /// </summary>
    internal sealed class ScreenFilterContext : IFilterContext
    {
        private const double ScreenSize = 1000;
        private const double PixelsPerDegree = 38.5;

        public double Slowness { get; set; }

        public event EventHandler SlownessChanged { add { } remove { } }

        public Point NormalizedToScreen(Point normalizedPoint)
        {
            return new Point(normalizedPoint.X * ScreenSize, normalizedPoint.Y * ScreenSize);
        }

        public Point ScreenToNormalized(Point pixelPoint)
        {
            return new Point(pixelPoint.X / ScreenSize, pixelPoint.Y / ScreenSize);
        }

        public double PixelsToDegrees(double pixels)
        {
            return pixels / PixelsPerDegree;
        }

        public double DegreesToPixels(double degrees)
        {
            return degrees * PixelsPerDegree;
        }
    }
}
