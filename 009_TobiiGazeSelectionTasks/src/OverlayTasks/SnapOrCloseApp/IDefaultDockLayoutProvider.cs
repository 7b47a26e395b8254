/*
 * Supplies an IDefaultDockLayout instance to its consumers.
 */
namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public interface IDefaultDockLayoutProvider
    {
        IDefaultDockLayout DefaultDockLayout { get; }
    }
}
