/*
 * Dock target for one docked region, stored under the dock index it is given and valid from the
 * start.
 */
using Tobii.GazeSelection.Common.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class TargetAreaDock : TargetAreaBase
    {
        public TargetAreaDock(int dockIndex, DiuRect area)
        {
            DockIndex = dockIndex;
            Area = area;
            AreaType = TargetAreaType.Dock;
            IsValidTarget = true;
        }
    }
}
