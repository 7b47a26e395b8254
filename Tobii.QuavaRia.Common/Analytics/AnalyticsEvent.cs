namespace Tobii.QuavaRia.Common.Analytics
{
    /// <summary>
    /// The usage events the server records.
    /// </summary>
    public enum AnalyticsEvent
    {
        SessionStarted,
        SessionEnded,
        ClientRegistered,
        ClientUnregistered,
        CalibrationStarted,
        Paused,
        Resumed,
        DesktopAccessStarted,
        DesktopAccessStopped
    }
}
