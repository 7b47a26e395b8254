/*
 * Sends Windows key down, the key presses for 's', and Windows key up as one sequence through the
 * injected emulator, then reports completion. It follows the same pattern as the other
 * single-letter shortcut tasks.
 */
namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    using System.Collections.Generic;

    using Tobii.GazeSelection.Common.Keyboard;

    public class CortanaTask : OverlayTaskBase
    {
        #region Fields

        private readonly IKeyboardEmulator _keyboardEmulator;

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CortanaTask"/> class.
        /// </summary>
        /// <param name="keyboardEmulator">
        /// The keyboard emulator. 
        /// </param>
        public CortanaTask(IKeyboardEmulator keyboardEmulator)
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
            // The order of the list matters: press first, letter presses in between, release last,
            // so the letter is sent while the Windows key is held.
            var keyPresses = new List<KeyPress>();
            keyPresses.Add(SystemKey.Windows.Press());
            keyPresses.AddRange(KeyPressFactory.ToKeyPressSequence('s'));
            keyPresses.Add(SystemKey.Windows.Release());

            this._keyboardEmulator.Send(keyPresses);

            // Completion is reported only after Send has returned.
            this.OnOverlayTaskCompleted();
        }

        #endregion Public Methods and Operators
    }
}
