/*
 * Supplies the ISnapOrCloseAppInput implementation that drives the drag.
 */
namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public interface ISnapOrCloseAppInputProvider
    {
        ISnapOrCloseAppInput SnapOrCloseAppInputMethod { get; }
    }
}
