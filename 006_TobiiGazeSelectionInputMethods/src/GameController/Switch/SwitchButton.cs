namespace Tobii.GazeSelection.InputMethods.GameController.Switch
{
    /// <summary>
    /// The button identifiers of game controller input devices
    /// </summary>
    public enum SwitchButton : int
    {
        /// <summary>
        /// Values start at 0 to match zero-based DirectInput button indexes; Button3 is 2.
        /// </summary>
        Button1,
        Button2,
        Button3,
        Button4,
        Button5,
        Button6,
        Button7,
        Button8,
    }
}
