/*
 * Overlay task that flips the stored taskbar dock side between left and right, then raises
 * completion.
 */
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class MoveBarTask : OverlayTaskBase
    {
        #region Public Methods

        public override void PerformTask()
        {
            // Any stored value other than Left becomes Left, so Right becomes Left and Left
            // becomes Right.
            var newDockSide = SettingsStore.Instance.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide) == TaskbarDockSide.Left
                                  ? TaskbarDockSide.Right
                                  : TaskbarDockSide.Left;
            SettingsStore.Instance.StoreValue(GazeSelectionSettings.TaskbarDockSide, newDockSide);

            OnOverlayTaskCompleted();
        }

        #endregion
    }
}
