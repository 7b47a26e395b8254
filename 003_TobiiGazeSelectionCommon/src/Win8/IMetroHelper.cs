/*
 * Disposable helper for Windows 8 screens. Given bounds or a pixel point, it tells whether the
 * immersive background, launcher, a Metro app or the desktop is visible there and classifies a
 * monitor's mode. It also lists dock regions for a display area and raises error and mode-change
 * events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.Win8
{
    public interface IMetroHelper : IDisposable
    {
        event EventHandler<MetroHelperErrorOccurredEventArgs> ErrorOccurred;
        event EventHandler<MonitorModeChangedEventArgs> ModeChanged;

        IEnumerable<DockRegion> GetDockRegions(IDisplayAreaProvider displayAreaProvider);
        bool IsImmersiveBackgroundVisibleAtPoint(PixelPoint point);
        bool IsImmersiveLauncherVisibleOnScreen(Rect bounds);
        bool IsMetroAppVisibleOnScreen(Rect bounds);
        bool IsDesktopVisibleOnScreen(Rect bounds);
        MonitorMode GetMonitorMode(Rect bounds);
    }
}
