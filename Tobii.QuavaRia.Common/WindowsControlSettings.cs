using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// Windows Control settings of a user profile.
    /// </summary>
    public class WindowsControlSettings
    {
        public WindowsControlSettings()
        {
            MouseEmulationSettings = new MouseEmulationSettings();
            WindowsControlMode = WindowsControlMode.MouseEmulation;
            ControlbarDockRect = System.Windows.Rect.Empty;
        }

        public bool AutoStart { get; set; }
        public bool DisableScrolling { get; set; }
        public WindowsControlMode WindowsControlMode { get; set; }
        public MouseEmulationSettings MouseEmulationSettings { get; set; }

        /// <summary>
        /// Where the user left the control bar (device independent units); empty until it is first placed.
        /// </summary>
        public System.Windows.Rect ControlbarDockRect { get; set; }
    }
}
