// Stands in for TouchType.TextPrediction.LogLevel of the SwiftKey SDK (both spellings the callers use).
namespace TouchType.TextPrediction
{
    public enum LogLevel
    {
        OFF,
        DEBUG,
        WARN,
        ERROR,
        Debug = DEBUG,
        Warning = WARN,
        Error = ERROR
    }
}
