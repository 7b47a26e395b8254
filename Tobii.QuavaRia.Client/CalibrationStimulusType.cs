namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// What the calibration shows at each point.
    /// </summary>
    public enum CalibrationStimulusType
    {
        Dot,
        Image,
        Video
    }
}
