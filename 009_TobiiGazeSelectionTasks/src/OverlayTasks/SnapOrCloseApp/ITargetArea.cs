/*
 * Describes one drop target: its index, its type, its DIU rectangle, a validity flag, a center
 * point and a target X. It also has a manual trigger paired with an event.
 */
using System;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using Tobii.GazeSelection.Common.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public interface ITargetArea
    {
        event EventHandler TargetAreaManuallyTriggered;

        int DockIndex { get; }
        TargetAreaType AreaType { get; }
        DiuRect Area { get; }
        bool IsValidTarget { get; set; }
        
        DiuPoint CenterPoint { get; }
        int TargetPointX { get; }

        void ManuallyTriggerTargetArea();
    }
}
