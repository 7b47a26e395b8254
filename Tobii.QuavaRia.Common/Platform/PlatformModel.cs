namespace Tobii.QuavaRia.Common.Platform
{
    /// <summary>
    /// The eye tracker model of the platform.
    /// </summary>
    public enum PlatformModel
    {
        Unknown,
        PCEyeGO,
        PCEyeExplore,
        Integrated,
        IntegratedTouch
    }
}
