/*
 * Holds the target area list, sets an area's validity by index, finds the area under a DIU point
 * and updates the areas for a point.
 */
using System.Collections.Generic;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public interface ITargetAreasProvider
    {
        IList<ITargetArea> TargetAreas { get; }

        void SetTargetAreaValid(int areaIndex, bool valid);

        ITargetArea GetAreaFromPoint(DiuPoint target);

        DiuPoint UpdateTargetAreas(DiuPoint targetPoint);
    }
}
