/*
 * Tracks a point over target areas. Initialize takes the starting point and Update each new point;
 * LastArea and CanComplete then tell the caller the outcome.
 */
using System.Collections.Generic;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public interface ITargetAreaFacade
    {
        IList<ITargetArea> TargetAreas { get; }

        ITargetArea InitialDockArea { get; }

        bool CanComplete { get; }

        ITargetArea LastArea { get; }

        bool Initialize(DiuPoint point);

        bool Update(DiuPoint point);

        DiuPoint UpdateTargetAreas(DiuPoint point);
    }
}
