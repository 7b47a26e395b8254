/*
 * Sends Windows held down around a Tab key sequence as one batch through the keyboard emulator,
 * then reports the overlay task as completed at once.
 */
using System.Collections.Generic;
using Tobii.GazeSelection.Common.Keyboard;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class SwitchAppTask : OverlayTaskBase
    {
        private readonly IKeyboardEmulator _keyboardEmulator;

        public SwitchAppTask(IKeyboardEmulator keyboardEmulator)
        {
            _keyboardEmulator = keyboardEmulator;
        }

        /// <summary>
        ///     Performs the task.
        /// </summary>
        public override void PerformTask()
        {
            List<KeyPress> presses = new List<KeyPress>();

            presses.Add(SystemKey.Windows.Press());
            presses.AddRange(KeyPressFactory.ToKeyPressSequence(NavigationKey.Tab));
            // Windows is released only after the Tab sequence, so the presses form one chord.
            presses.Add(SystemKey.Windows.Release());

            _keyboardEmulator.Send(presses);
            OnOverlayTaskCompleted();
        }
    }
}
