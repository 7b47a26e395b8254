namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Whether the user positioning guide is shown.
    /// </summary>
    public class SystemUserPositionGuideSettings
    {
        public bool IsEnabled { get; set; }
    }
}
