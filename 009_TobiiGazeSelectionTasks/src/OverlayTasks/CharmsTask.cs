/*
 * Stores a taskbar dock side of Right in the shared settings store, then sends Windows key down,
 * the key presses for 'c', and Windows key up through the injected emulator, and finally reports
 * completion. The settings write happens before any keys are sent, so code reading TaskbarDockSide
 * afterwards, such as GetMappedTask's hit testing, sees Right.
 */
namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    using System.Collections.Generic;

    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.Keyboard;
    using Tobii.GazeSelection.Common.Settings;

    public class CharmsTask : OverlayTaskBase
    {
        #region Fields

        private readonly IKeyboardEmulator _keyboardEmulator;

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CharmsTask"/> class.
        /// </summary>
        /// <param name="keyboardEmulator">
        /// The keyboard emulator. 
        /// </param>
        public CharmsTask(IKeyboardEmulator keyboardEmulator)
        {
            this._keyboardEmulator = keyboardEmulator;
        }

        #endregion Constructors and Destructors

        #region Public Methods and Operators

        /// <summary>
        /// Performs the task actions.
        /// </summary>
        public override void PerformTask()
        {
            // Reads and writes go through the SettingsStore.Instance singleton, not through an
            // injected store. Both branches of the conditional produce TaskbarDockSide.Right.
            SettingsStore.Instance.StoreValue(GazeSelectionSettings.TaskbarDockSide, SettingsStore.Instance.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide) == TaskbarDockSide.Left ? TaskbarDockSide.Right : TaskbarDockSide.Right); 

            var keyPresses = new List<KeyPress>();
            keyPresses.Add(SystemKey.Windows.Press());
            keyPresses.AddRange(KeyPressFactory.ToKeyPressSequence('c'));
            keyPresses.Add(SystemKey.Windows.Release());

            // A single Send call holds the Windows press and release around the letter presses.
            this._keyboardEmulator.Send(keyPresses);

            this.OnOverlayTaskCompleted();
        }

        #endregion Public Methods and Operators
    }
}
