/*
 * Input steps for dragging an app: grab at a horizontal DIU position, move toward snap, maximize
 * or close, then release at one of those or cancel.
 */
namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public interface ISnapOrCloseAppInput
    {
        void GrabAppAtDiuX(double diuX);

        void MoveToSnapAtDiuX(double diuX);

        void MoveToMaximizeAtDiuX(double diuX);

        void MoveToCloseAtDiuX(double diuX);

        void ReleaseToSnapAtDiuX(double diuX);

        void ReleaseToMaximizeAtDiuX(double diuX);

        void ReleaseToCloseAtDiuX(double diuX);

        void ReleaseToCancelAtDiuX(double diuX);
    }
}
