/*
 * Sends Windows key down, the key presses for 'a', and Windows key up through the injected
 * keyboard emulator, then reports completion. The emulator is only stored by the constructor and
 * is used each time PerformTask runs.
 */
namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    using System.Collections.Generic;

    using Tobii.GazeSelection.Common.Keyboard;

    public class NotificationsTask : OverlayTaskBase
    {
        #region Fields

        private readonly IKeyboardEmulator _keyboardEmulator;

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationsTask"/> class.
        /// </summary>
        /// <param name="keyboardEmulator">
        /// The keyboard emulator. 
        /// </param>
        public NotificationsTask(IKeyboardEmulator keyboardEmulator)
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
            // The key sequence is built fresh on every call. KeyPressFactory may return more than
            // one press for the letter, so AddRange is used rather than Add.
            var keyPresses = new List<KeyPress>();
            keyPresses.Add(SystemKey.Windows.Press());
            keyPresses.AddRange(KeyPressFactory.ToKeyPressSequence('a'));
            keyPresses.Add(SystemKey.Windows.Release());

            this._keyboardEmulator.Send(keyPresses);

            // Raised after the keys are sent, whether or not the emulator reported a problem.
            this.OnOverlayTaskCompleted();
        }

        #endregion Public Methods and Operators
    }
}
