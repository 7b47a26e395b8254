namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Windows control settings of a user profile.
    /// </summary>
    public class WindowsControlSettings
    {
        public MouseEmulationSettings MouseEmulationSettings { get; set; }
        public bool AutoStart { get; set; }
        public bool DisableScrolling { get; set; }
        public WindowsControlMode WindowsControlMode { get; set; }
    }
}
