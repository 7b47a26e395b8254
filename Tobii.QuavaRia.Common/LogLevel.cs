namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// Severity of a log message; a logger level lets through its own and higher severities.
    /// </summary>
    public enum LogLevel
    {
        Debug = 0,
        Info = 1,
        Warn = 2,
        Error = 3,
        Fatal = 4,
        Off = 5
    }
}
