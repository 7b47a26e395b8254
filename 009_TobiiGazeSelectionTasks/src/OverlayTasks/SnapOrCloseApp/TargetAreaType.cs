/*
 * The kinds of target area: a dock slot, a close zone or a maximize zone.
 */
namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public enum TargetAreaType
    {
        Dock,
        Close,
        Maximize
    }
}
