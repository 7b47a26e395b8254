/*
 * A single overlay task that first rewrites the stored taskbar dock side setting. It then sends
 * one emulated keystroke sequence through the injected keyboard emulator and reports completion at
 * once. No result is awaited, so the task never aborts.
 */
using System.Collections.Generic;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Keyboard;
using Tobii.GazeSelection.Common.Settings;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class RecentAppsTask : OverlayTaskBase
    {
        private readonly IKeyboardEmulator _keyboardEmulator;

        public RecentAppsTask(IKeyboardEmulator keyboardEmulator)
        {
            _keyboardEmulator = keyboardEmulator;
        }

        public override void PerformTask()
        {
            #region GZ_TASK516: Recent Apps only works if the taskbar is in auto-hide mode

            SettingsStore.Instance.StoreValue<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide,
                SettingsStore.Instance.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide)
                            == TaskbarDockSide.Right
                    ? TaskbarDockSide.Left
                    : TaskbarDockSide.Left);

            #endregion GZ_TASK516: Recent Apps only works if the taskbar is in auto-hide mode

            #region GZ_TASK 1031 : Recent app doesnt work when switching in between start screen and Desktop

            // The keys are nested: Windows, then Ctrl, are held down around the Tab sequence and
            // released in reverse order, Ctrl first and Windows last.
            var keyPressSequence = new List<KeyPress>
                {
                    SystemKey.Windows.Press(),
                    ModifierKey.Ctrl.Press()
                };
            keyPressSequence.AddRange(KeyPressFactory.ToKeyPressSequence(NavigationKey.Tab));
            keyPressSequence.Add(ModifierKey.Ctrl.Release());
            keyPressSequence.Add(SystemKey.Windows.Release());
            _keyboardEmulator.Send(keyPressSequence);

            // Completion is raised synchronously inside PerformTask, before it returns.
            OnOverlayTaskCompleted();

            #endregion
        }
    }
}
