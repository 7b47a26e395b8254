namespace Tobii.GazeSelection.Common.EyeTracking
{
    /// <summary>
    /// Enabled, Blocked and Paused are separate states; Paused is neither enabled nor blocked.
    /// </summary>
    public enum EyeControlInteractionMode
    {
        Enabled,
        Blocked,
        Paused
    }
}
