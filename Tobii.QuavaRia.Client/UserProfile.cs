namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// A user's settings as the server keeps them under the profile's name.
    /// </summary>
    public class UserProfile
    {
        public string Name { get; set; }
        public TrackedEye TrackedEye { get; set; }
        public CalibrationSettings CalibrationSettings { get; set; }
        public InteractionSettings InteractionSettings { get; set; }
        public TrackStatusSettings TrackStatusSettings { get; set; }
        public SystemMenuSettings SystemMenuSettings { get; set; }
        public SystemUserPositionGuideSettings SystemUserPositionGuideSettings { get; set; }
        public WindowsControlSettings WindowsControlSettings { get; set; }
    }
}
