namespace Tobii.GazeSelection.InputMethods.GameController
{
    public enum InputDeviceEvent
    {
        /// <summary>
        /// Switch classes raise only ButtonDown and ButtonUp; Move is not raised by any of them.
        /// </summary>
        ButtonDown,
        
        ButtonUp,

        Move
    }
}
