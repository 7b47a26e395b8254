namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Size of the calibration stimulus.
    /// </summary>
    public enum CalibrationStimulusSize
    {
        Small,
        Medium,
        Large
    }
}
