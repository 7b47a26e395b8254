namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Settings of Windows Control's mouse emulation.
    /// </summary>
    public class MouseEmulationSettings
    {
        public MouseEmulationSettings()
        {
            ZoomFactor = 2.0;
            MagnifierSize = 1.0;
            MagnifierEnabled = true;
            Slowness = 1.0;
            UseCustomCursors = true;
        }

        public bool AutoSwitchToLeftClickAfterRightClick { get; set; }
        public bool UseCustomCursors { get; set; }
        public bool HideMenu { get; set; }
        public bool MagnifierEnabled { get; set; }
        public double ZoomFactor { get; set; }
        public double MagnifierSize { get; set; }
        public double Slowness { get; set; }
    }
}
