/*
 * Exposes the default dock target areas, keyed by dock index.
 */
using System.Collections.Generic;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public interface IDefaultDockLayout
    {
        Dictionary<int, ITargetArea> DockAreas { get; }
    }
}
