namespace Tobii.QuavaRia.Common.Platform
{
    /// <summary>
    /// The device the suite runs on; Win32 is an ordinary computer with a separate eye tracker.
    /// </summary>
    public enum PlatformType
    {
        Win32,
        EyeTracker,
        Windows8Tablet,
        Android,
        MyTobii,
        CSeries,
        CSeriesPlus,
        ISeries,
        ISeriesPlus,
        PeltemexIS4,
        PeltemexPCEye4,
        PageNavigator8,
        PageNavigator12,
        Line2,
        Grace,
        Gaze,
        Spectrum
    }
}
