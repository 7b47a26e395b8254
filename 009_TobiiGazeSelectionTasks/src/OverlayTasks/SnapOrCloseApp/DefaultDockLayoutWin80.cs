/*
 * Builds a default dock layout of three side-by-side TargetAreaDock regions keyed by dock indexes
 * 1 to 3. The layout is recomputed from the display provider's current sizes on every read of
 * DockAreas.
 */
using System.Collections.Generic;
using Tobii.GazeSelection.Common.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class DefaultDockLayoutWin80 : DefaultDockLayoutBase
    {
        public DefaultDockLayoutWin80(IDisplayAreaProvider displayAreaProvider)
            : base(displayAreaProvider)
        {
        }

        public override Dictionary<int, ITargetArea> DockAreas
        {
            get
            {
                var layout = new Dictionary<int, ITargetArea>();

                // Without snapping support the dictionary comes back empty.
                if (DisplayAreaProvider.IsSnappingSupported)
                {
                    var width = DisplayAreaProvider.Win80SnappedWidth;
                    // Docks start at y 0 and stop short of the bottom by the close target's
                    // onscreen height, which leaves that strip free.
                    var height = DisplayAreaProvider.DiuHeight - TargetAreaClose.DiuOnscreenHeight(DisplayAreaProvider);

                    var dock1 = new TargetAreaDock(1, new DiuRect(0, 0, width, height));
                    // The side docks take the snapped width and the middle dock takes the rest.
                    // For example, width 320 on a 1366 DIU screen gives 0 to 320, 320 to 1046 and
                    // 1046 to 1366.
                    var dock2 = new TargetAreaDock(2, new DiuRect(width, 0, DisplayAreaProvider.DiuWidth - 2 * width, height));
                    var dock3 = new TargetAreaDock(3, new DiuRect(DisplayAreaProvider.DiuWidth - width, 0, width, height));

                    layout.Add(dock1.DockIndex, dock1);
                    layout.Add(dock2.DockIndex, dock2);
                    layout.Add(dock3.DockIndex, dock3);
                }

                return layout;
            }
        }
    }
}
