/*
 * Extends the monitor-mode helper with tablet-mode awareness. It reports the current mode once at
 * construction and again whenever tablet-mode settings change, each time by scanning every screen.
 * In tablet mode, GetDockRegions splits the display into regions at the visible app-view divider
 * window, given in percent of the display width. Outside tablet mode, GetDockRegions returns no
 * regions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.Common.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.Win8
{
    public sealed class Windows10MetroHelper : MetroHelperBase
    {
        private const string Win10AppViewDividerClassName = "JointDivider";
        /// <summary>
        /// FindWindow given an empty title matches only a window whose title is empty.
        /// </summary>
        private const string Win10AppViewDividerWindowTitle = "";
        private readonly TabletModeListener _tabletModeListener;

        public Windows10MetroHelper()
        {
            _tabletModeListener = new TabletModeListener();
            _tabletModeListener.TabletModeSettingsChanged += TabletModeSettingsChangedHandler;
            OnModeChanged(CheckIfLauncherOrMetroAppIsVisibleOnAnyScreen());   
        }

        public override IEnumerable<DockRegion> GetDockRegions(IDisplayAreaProvider displayAreaProvider)
        { 
            return GetSnapRegions(displayAreaProvider);
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged && _tabletModeListener != null)
            {
                _tabletModeListener.Dispose();
            }
            base.Dispose(disposeManaged);    
        }

        private static IEnumerable<IntPtr> GetAppViewDividerHandles()
        {
            var windows = new List<IntPtr>();
            // FindWindow returns at most one window, so the list holds zero or one divider handle.
            var win = NativeMethods.FindWindow(Win10AppViewDividerClassName, Win10AppViewDividerWindowTitle);
            if (win != IntPtr.Zero)
            {
                windows.Add(win);
            }

            return windows;
        }

        private static int PixelToPercent(double pixel, int screenWidth)
        {
            // Rounds to a whole percent; for example, 960 of 1920 gives 50, and 641 of 1920 gives
            // 33.4, which rounds to 33.
            return (int) Math.Round((pixel/screenWidth)*100);
        }

        private IEnumerable<DockRegion> GetSnapRegions(IDisplayAreaProvider displayAreaProvider)
        {
            if (!_tabletModeListener.IsTabletMode)
            {
                return Enumerable.Empty<DockRegion>();
            }

            var appViewDividerHandles = GetAppViewDividerHandles();
            var dividers = new List<NativeMethods.RECT>();
            foreach (var divider in appViewDividerHandles)
            {
                NativeMethods.RECT rContainer;
                var gotContainerWindow = NativeMethods.GetWindowRect(divider, out rContainer);
                var isVisible = NativeMethods.IsWindowVisible(divider);
                // Only a divider that is visible and whose rectangle could be read becomes a split
                // point.
                if (gotContainerWindow && isVisible)
                {
                    dividers.Add(rContainer);
                }
            }

            // Calculate the width of the areas
            double lastPos = displayAreaProvider.DiuLeft;
            var screenWidth = (int)displayAreaProvider.DiuWidth;
            var regions = new List<DockRegion>();
            const int firstDockIndex = 1;
            var dockIndex = firstDockIndex;
            foreach (var rect in dividers.OrderBy(r => r.left))
            {
                // Each divider splits the display at its horizontal centre, and the region it
                // closes starts at the previous split, beginning from the display's left edge.
                var width = (rect.right - rect.left)/2;
                var screenPos = rect.left + width;
                // For example, with DiuLeft 0, width 1920 and one divider from 630 to 650, the
                // centre 640 gives region 1 from 0 to 33 percent, and the last region 2 runs from
                // 33 to 100.
                regions.Add(new DockRegion(dockIndex, PixelToPercent(lastPos - displayAreaProvider.DiuLeft, screenWidth),
                    PixelToPercent(screenPos - displayAreaProvider.DiuLeft, screenWidth)));
                lastPos = screenPos;
                dockIndex += 1;
            }

            // Add last part
            regions.Add(new DockRegion(dockIndex, PixelToPercent(lastPos - displayAreaProvider.DiuLeft, screenWidth), 100));
            return regions;
        }

        private void TabletModeSettingsChangedHandler(object sender, EventArgs e)
        {
            OnModeChanged(CheckIfLauncherOrMetroAppIsVisibleOnAnyScreen());
        } 
    }
}
