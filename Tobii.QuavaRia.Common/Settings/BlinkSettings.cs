namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Blink activation: a closing of the eyes activates when it lasts from the minimum to the
    /// maximum duration.
    /// </summary>
    public class BlinkSettings
    {
        public int? MinBlinkDurationMs { get; set; }
        public int? MaxBlinkDurationMs { get; set; }
    }
}
