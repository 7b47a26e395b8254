namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Whether the calibration plays sounds.
    /// </summary>
    public enum CalibrationSoundFeedback
    {
        Off,
        On
    }
}
