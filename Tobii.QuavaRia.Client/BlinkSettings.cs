namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Blink activation limits; unset values fall back to the profile's.
    /// </summary>
    public class BlinkSettings
    {
        public int? MinBlinkDurationMs { get; set; }
        public int? MaxBlinkDurationMs { get; set; }
    }
}
