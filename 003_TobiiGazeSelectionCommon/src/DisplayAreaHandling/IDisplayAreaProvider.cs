/*
 * Describes one screen's geometry twice, in Diu units and in pixels: position, size, bounds and
 * the upper-left corner, plus a work area given only in Diu. It also holds snapping widths for
 * each Windows version and whether snapping is supported. Consumers read these properties and
 * subscribe to the changing, changed and orientation events, and implementations are disposable.
 */
using System;
using System.Windows;
using ZalreRia.SharedComponents.DisplayAreaHandling;

// ReSharper disable once CheckNamespace
namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public interface IDisplayAreaProvider : IDisposable
    {
        event EventHandler<DisplayAreaChangedEventArgs> DisplayAreaChanged;
        event EventHandler DisplayAreaChanging;
        event EventHandler<ScreenOrientationChangedEventArgs> ScreenOrientationChanged;

        double DiuHeight { get; }
        double DiuWidth { get; }
        double DiuTop { get; }
        double DiuLeft { get; }
        Rect DiuBounds { get; }
        Size DiuSize { get; }
        Rect DiuWorkArea { get; }
        int PixelTop { get; }
        int PixelLeft { get; }
        int PixelWidth { get; }
        int PixelHeight { get; }
        Rect PixelBounds { get; }
        Size PixelSize { get; }
        Point UpperLeftCornerPixelPoint { get; }
        /// <summary>
        /// ScreenDeviceName is the only settable property on this interface.
        /// </summary>
        string ScreenDeviceName { get; set; }
        /// <summary>
        /// Windows 8.0, 8.1 and 10 each get a minimum screen width for snapping, matched below by a
        /// snapped or minimum app width.
        /// </summary>
        int MinimumWin80ScreenResolutionWidthForSnapping { get; }
        int MinimumWin81ScreenResolutionWidthForSnapping { get; }
        int MinimumWin10ScreenResolutionWidthForSnapping { get; }
        int Win80SnappedWidth { get; }
        int Win81RecommendedMinimumAppWidth { get; }
        int Win10RecommendedMinimumAppWidth { get; }
        bool IsSnappingSupported { get; }
        PixelSize ScreenSizeFromDisplaySettings { get; }

        [Obsolete("This method should just be a method on Rect, not an interface dependency.")]
        Rect ToRect();
        void NotifyOfDisplayChanges();
        Point GetLocalCoordinatesPixelPoint(Point globalCoordinatesPixelPoint);
    }
}
