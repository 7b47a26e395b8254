namespace Tobii.GazeSelection.Common.EyeTracking
{
    /// <summary>
    /// On, Off and Paused are separate states; Paused is neither on nor off.
    /// </summary>
    public enum EyeControlInteractionMode
    {
        On,
        Off,
        Paused
    }
}
