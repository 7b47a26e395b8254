/*
 * Builds a three-dock default layout keyed by dock indexes 1 to 3. The docks start below the
 * maximize target's height and stop above the close target's height, and the side docks are 20 DIU
 * narrower than the recommended minimum app width. The dictionary is rebuilt on each read and is
 * empty without snapping support.
 */
using System.Collections.Generic;
using Tobii.GazeSelection.Common.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class DefaultDockLayoutWin81 : DefaultDockLayoutBase
    {
        public DefaultDockLayoutWin81(IDisplayAreaProvider displayAreaProvider)
            : base(displayAreaProvider)
        {
        }

        public override Dictionary<int, ITargetArea> DockAreas
        {
            get
            {
                var layout = new Dictionary<int, ITargetArea>();

                if (DisplayAreaProvider.IsSnappingSupported)
                {
                    var maximizeHeight = TargetAreaMaximize.DiuOnscreenHeight(DisplayAreaProvider);
                    var closeHeight = TargetAreaClose.DiuOnscreenHeight(DisplayAreaProvider);

                    // This is the vertical band left between the maximize strip at the top and the
                    // close strip at the bottom; for example, 768 − 40 − 40 = 688.
                    var windowHeight = DisplayAreaProvider.DiuHeight - maximizeHeight - closeHeight;
                    // For example, a recommended minimum of 500 gives side docks 480 wide, and on
                    // a 1366 DIU screen the middle dock spans 480 to 886.
                    var width = DisplayAreaProvider.Win81RecommendedMinimumAppWidth - 20;

                    var dock1 = new TargetAreaDock(1, new DiuRect(0, maximizeHeight, width, windowHeight));
                    var dock2 = new TargetAreaDock(2, new DiuRect(width, maximizeHeight, DisplayAreaProvider.DiuWidth - 2 * width, windowHeight));
                    var dock3 = new TargetAreaDock(3, new DiuRect(DisplayAreaProvider.DiuWidth - width, maximizeHeight, width, windowHeight));

                    layout.Add(dock1.DockIndex, dock1);
                    layout.Add(dock2.DockIndex, dock2);
                    layout.Add(dock3.DockIndex, dock3);
                }

                return layout;
            }
        }
    }
}
