namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Which eye(s) a calibration detected or a plot shows: 0 = left, 1 = right, 2 = both.
    /// </summary>
    public enum Eye
    {
        LeftEye = 0,
        Left = LeftEye,
        RightEye = 1,
        Right = RightEye,
        BothEyes = 2,
        UnknownEye = 3
    }
}
