namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Whether calibration plays a sound per point.
    /// </summary>
    public enum CalibrationSoundFeedback
    {
        Off,
        On
    }
}
