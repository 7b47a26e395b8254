/*
 * Defines the status values of an overlay subarea and the mouse status changes Enter, Leave and
 * Click.
 */
namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public enum OverlayAreaSubareaStatus
    {
        Idle,
        Selected,
        SingleSelected,
        Active
    }

    public enum OverlayAreaSubareaMouseStatusChange
    {
        Enter,
        Leave,
        Click
    }
}
