/*
 * Supplies filters with shared parameters and unit conversions: a Slowness value taken from mouse
 * emulation settings, with a change event; conversions between normalized and pixel screen
 * coordinates, delegated to ScreenArea; and a fixed pixels-per-degree scale. The constructor
 * requires an error reporting service and logs once through it.
 */
using System;
using System.Windows;

using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.PlatformServices.Win32;
using Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters;

namespace Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking
{
    public class EyeTrackingFilterContext : IFilterContext
    {
        readonly IErrorReportingService _errorReportingService;
        /// <summary>
        /// Starts at 30 until settings supply a value.
        /// </summary>
        double _slowness = 30;

        /// <summary>
        /// Fixed scale used in both directions: 77 pixels is 2 degrees, and 1 degree is 38.5
        /// pixels.
        /// </summary>
        const double _pixelsPerDegree = 38.5;

        public EyeTrackingFilterContext(IErrorReportingService errorReportingService)
        {
            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }
            _errorReportingService = errorReportingService;
            _errorReportingService.LogDebug("EyeTrackingFilterContext initialized.");
        }

        #region IFilterContext Members

        /// <summary>
        /// Accepts interaction settings but changes nothing.
        /// </summary>
        public void UpdateFromSettings(InteractionSettings settings)
        {
            // At this time, there is no settings that would propagate down to the filter level.
        }

        public void UpdateFromSettings(WindowsControlSettings settings)
        {
            // Goes through the property so that listeners hear of a change.
            Slowness = settings.MouseEmulationSettings.Slowness;
        }

        public event EventHandler SlownessChanged;

        public double Slowness
        {
            get { return _slowness; }
            set
            {
                // An equal value raises no event, so reapplying the same settings stays quiet.
                if (value != _slowness)
                {
                    _slowness = value;
                    if (SlownessChanged != null)
                    {
                        SlownessChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public Point NormalizedToScreen(Point normalizedPoint)
        {
            return ScreenArea.NormalizedToPixels(normalizedPoint);
        }

        public Point ScreenToNormalized(Point pixelPoint)
        {
            return ScreenArea.PixelsToNormalized(pixelPoint);
        }

        public double PixelsToDegrees(double pixels)
        {
            return pixels / _pixelsPerDegree;
        }

        public double DegreesToPixels(double degrees)
        {
            return degrees * _pixelsPerDegree;
        }
        #endregion
    }
}
