namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Switch activation timing; unset values fall back to the profile's.
    /// </summary>
    public class SwitchSettings
    {
        public int? ClickPressDurationMs { get; set; }
        public int? ClickRepeatDurationMs { get; set; }
    }
}
