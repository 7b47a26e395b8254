using System;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// The settings of one user: tracked eye, calibration file and settings, interaction,
    /// track status, positioning guide and Windows Control.
    /// </summary>
    public class UserProfile
    {
        public UserProfile()
        {
            TrackedEye = TrackedEye.Both;
            CalibrationFileName = Guid.NewGuid().ToString("N") + ".cal";
            CalibrationSettings = new CalibrationSettings();
            InteractionSettings = new InteractionSettings();
            TrackStatusSettings = new TrackStatusSettings();
            SystemUserPositionGuideSettings = new SystemUserPositionGuideSettings();
            SystemMenuSettings = new SystemMenuSettings();
            WindowsControlSettings = new WindowsControlSettings();
        }

        public TrackedEye TrackedEye { get; set; }

        /// <summary>
        /// File name of the profile's calibration, below the server's calibration folder.
        /// </summary>
        public string CalibrationFileName { get; set; }

        public CalibrationSettings CalibrationSettings { get; set; }
        public InteractionSettings InteractionSettings { get; set; }
        public TrackStatusSettings TrackStatusSettings { get; set; }
        public SystemUserPositionGuideSettings SystemUserPositionGuideSettings { get; set; }
        public SystemMenuSettings SystemMenuSettings { get; set; }
        public WindowsControlSettings WindowsControlSettings { get; set; }
    }
}
