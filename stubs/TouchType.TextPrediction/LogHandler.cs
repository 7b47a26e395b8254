// Stands in for TouchType.TextPrediction.LogHandler of the SwiftKey SDK.
namespace TouchType.TextPrediction
{
    public delegate void LogHandler(LogLevel level, string message);
}
