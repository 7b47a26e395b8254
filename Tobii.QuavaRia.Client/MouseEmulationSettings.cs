namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Mouse emulation settings of Windows control.
    /// </summary>
    public class MouseEmulationSettings
    {
        public bool HideMenu { get; set; }
        public double MagnifierSize { get; set; }
        public double ZoomFactor { get; set; }
        public double Slowness { get; set; }
        public bool UseCustomCursors { get; set; }
        public bool AutoSwitchToLeftClickAfterRightClick { get; set; }
    }
}
