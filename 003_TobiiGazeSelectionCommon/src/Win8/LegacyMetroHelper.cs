/*
 * Implements IMetroHelper for systems without Windows 8 capabilities, as chosen by MetroHelper. It
 * reports no dock regions, no launcher, no app and no immersive background, and it reports Desktop
 * as the mode for any bounds. ModeChanged and ErrorOccurred can be subscribed, but they are raised
 * only if a derived class calls OnModeChanged or OnErrorOccurred.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.Common.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.Win8
{
    public class LegacyMetroHelper : DisposableBase, IMetroHelper
    {
        public event EventHandler<MetroHelperErrorOccurredEventArgs> ErrorOccurred;

        public event EventHandler<MonitorModeChangedEventArgs> ModeChanged;

        public IEnumerable<DockRegion> GetDockRegions(IDisplayAreaProvider displayAreaProvider)
        {
            return Enumerable.Empty<DockRegion>();
        }

        public bool IsImmersiveBackgroundVisibleAtPoint(PixelPoint point)
        {
            return false;
        }

        public bool IsImmersiveLauncherVisibleOnScreen(Rect bounds)
        {
            return false;
        }

        public bool IsMetroAppVisibleOnScreen(Rect bounds)
        {
            return false;
        }

        /// <summary>
        /// The desktop is always reported visible here, which matches GetMonitorMode returning
        /// Desktop.
        /// </summary>
        public bool IsDesktopVisibleOnScreen(Rect bounds)
        {
            return true;
        }

        public MonitorMode GetMonitorMode(Rect bounds)
        {
            return MonitorMode.Desktop;
        }

        protected void OnModeChanged(MonitorModeChangedEventArgs args)
        {
            // A local copy of the delegate prevents a null reference if someone unsubscribes
            // between the check and the call.
            var handler = ModeChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected void OnErrorOccurred(MetroHelperErrorOccurredEventArgs args)
        {
            var handler = ErrorOccurred;
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
