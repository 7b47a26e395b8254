/*
 * Gives gaze filters a shared, settable slowness value with a change event. It also converts
 * between normalized and screen points, and between pixels and degrees.
 */
namespace Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters
{
    using System;
    using System.Windows;

    public interface IFilterContext
    {
        double Slowness { get; set; }

        event EventHandler SlownessChanged;

        Point NormalizedToScreen(Point normalizedPoint);

        Point ScreenToNormalized(Point pixelPoint);

        double PixelsToDegrees(double pixels); 

        double DegreesToPixels(double degrees);
    }
}
