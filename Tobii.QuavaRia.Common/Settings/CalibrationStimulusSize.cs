namespace Tobii.QuavaRia.Common.Settings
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
