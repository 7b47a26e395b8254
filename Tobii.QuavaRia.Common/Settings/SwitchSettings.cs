namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Switch activation: how long a press is a click and after how long a held switch repeats.
    /// </summary>
    public class SwitchSettings
    {
        public int? ClickPressDurationMs { get; set; }
        public int? ClickRepeatDurationMs { get; set; }
    }
}
