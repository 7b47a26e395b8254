namespace Tobii.GazeSelection.InputMethods.GameController
{
    public enum InputDeviceEvent
    {
        /// <summary>
        /// Switch classes raise only ButtonDown and ButtonUp; Move is not raised by any of them.
        /// </summary>
        ButtonDown,
        
        ButtonUp,

        Move,

        /// <summary>
        /// A report that carries no press or release.
        /// </summary>
        None
    }
}
