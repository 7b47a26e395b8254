// Stands in for TouchType.TextPrediction.SwiftKeySDK, the licensed entry point of the SwiftKey SDK.
using System;

namespace TouchType.TextPrediction
{
    /// <summary>
    /// Creates sessions for a licence and reports engine messages through Log. No licence is known
    /// to this stand-in, so every licence is refused.
    /// </summary>
    public static class SwiftKeySDK
    {
        public static event LogHandler Log;

        public static string SourceVersion { get { return "stand-in"; } }

        public static string Version { get { return typeof(SwiftKeySDK).Assembly.GetName().Version.ToString(); } }

        public static Session CreateSession(string license)
        {
            throw new UnauthorizedAccessException("The SwiftKey licence was refused.");
        }

        internal static void Write(LogLevel level, string message)
        {
            var handler = Log;
            if (handler != null)
            {
                handler(level, message);
            }
        }
    }
}
