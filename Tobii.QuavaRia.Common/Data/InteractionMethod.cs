namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// What drives interaction: the eye tracker (gaze), the mouse, mouse emulation over gaze, an
    /// interaction area, or nothing.
    /// </summary>
    public enum InteractionMethod
    {
        Disabled,
        EyeTracking,
        Gaze = EyeTracking,
        // Other names of steering by the eye tracker.
        Dwell = EyeTracking,
        ByEyeTracker = EyeTracking,
        Mouse,
        MouseEmulation,
        InteractionArea
    }
}
