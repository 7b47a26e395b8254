namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// What is shown at each calibration point.
    /// </summary>
    public enum CalibrationStimulusType
    {
        Basic,
        Image,
        Video
    }
}
