namespace Tobii.QuavaRia.Client.Loss
{
    /// <summary>
    /// How much the client logs; each level includes the ones before it.
    /// </summary>
    public enum LogLevel
    {
        Off,
        Error,
        Warning,
        Info,
        Verbose
    }
}
