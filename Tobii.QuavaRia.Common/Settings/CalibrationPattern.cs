namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Layout of the calibration points.
    /// </summary>
    public enum CalibrationPattern
    {
        OnePoint,
        TwoPoint,
        FivePoint,
        RegularFivePoint,
        Nine
    }
}
