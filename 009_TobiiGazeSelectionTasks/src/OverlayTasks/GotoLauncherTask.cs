namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    using Tobii.GazeSelection.Common.Keyboard;

    /// <summary>
    /// Sends a lone Windows key press and release, which opens Start.
    /// </summary>
    public class GotoLauncherTask : OverlayTaskBase
    {
        #region Fields

        private readonly IKeyboardEmulator _keyboardEmulator;

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GotoLauncherTask"/> class.
        /// </summary>
        /// <param name="keyboardEmulator">
        /// The keyboard emulator. 
        /// </param>
        public GotoLauncherTask(IKeyboardEmulator keyboardEmulator)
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
            // Press and release go out as one call, so nothing comes between them.
            this._keyboardEmulator.Send(new[] { SystemKey.Windows.Press(), SystemKey.Windows.Release() });

            this.OnOverlayTaskCompleted();
        }

        #endregion Public Methods and Operators
    }
}
