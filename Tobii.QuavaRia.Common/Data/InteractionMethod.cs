namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// What drives interaction: the eye tracker (gaze, also named by the interaction area it
    /// steers), the mouse, mouse emulation over gaze, or nothing.
    /// </summary>
    public enum InteractionMethod
    {
        Disabled,
        EyeTracking,
        Gaze = EyeTracking,
        // Other names of steering by the eye tracker.
        Dwell = EyeTracking,
        ByEyeTracker = EyeTracking,
        InteractionArea = EyeTracking,
        Mouse,
        MouseEmulation
    }
}
