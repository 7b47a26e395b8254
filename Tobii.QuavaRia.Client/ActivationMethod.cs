namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// How a focused region is activated.
    /// </summary>
    public enum ActivationMethod
    {
        Dwell,
        Switch,
        Blink
    }
}
