/*
 * Builds one key sequence, Windows key down, the key presses for 'z', Windows key up, sends it
 * through the injected keyboard emulator, and then reports completion. Nothing happens until
 * PerformTask is called.
 */
namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    using System.Collections.Generic;

    using Tobii.GazeSelection.Common.Keyboard;

    public class AppBarTask : OverlayTaskBase
    {
        #region Fields

        private readonly IKeyboardEmulator _keyboardEmulator;

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AppBarTask"/> class.
        /// </summary>
        /// <param name="keyboardEmulator">
        /// The keyboard emulator. 
        /// </param>
        public AppBarTask(IKeyboardEmulator keyboardEmulator)
        {
            this._keyboardEmulator = keyboardEmulator;
        }

        #endregion Constructors and Destructors

        #region Public Methods and Operators

        public override void PerformTask()
        {
            var keyPresses = new List<KeyPress>();
            keyPresses.Add(SystemKey.Windows.Press());
            keyPresses.AddRange(KeyPressFactory.ToKeyPressSequence('z'));
            keyPresses.Add(SystemKey.Windows.Release());

            // The whole list goes out in one Send call. Because the Windows press comes first and
            // the release comes last, the key stays held while the 'z' presses are sent.
            this._keyboardEmulator.Send(keyPresses);

            // Raised only after Send returns, so listeners see completion after the keys have gone
            // out.
            this.OnOverlayTaskCompleted();
        }

        #endregion Public Methods and Operators
    }
}
