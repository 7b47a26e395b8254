namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Calibration point pattern; the value is the number of points.
    /// </summary>
    public enum CalibrationPattern
    {
        Two = 2,
        Five = 5,
        Nine = 9
    }
}
