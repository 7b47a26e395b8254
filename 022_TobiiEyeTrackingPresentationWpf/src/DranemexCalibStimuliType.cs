namespace Tobii.EyeTracking.Presentation.Wpf
{
    /// <summary>
    /// What the calibration shows at each point: a dot, an image or a looping video. Legacy is the
    /// plain target of the older calibration window and needs no source.
    /// </summary>
    public enum DranemexCalibStimuliType
    {
        Dot,
        Image,
        Video,
        Legacy
    }
}
