namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Speed of the calibration stimulus between points.
    /// </summary>
    public enum CalibrationStimulusSpeed
    {
        VerySlow,
        Slow,
        Medium,
        Fast,
        VeryFast
    }
}
