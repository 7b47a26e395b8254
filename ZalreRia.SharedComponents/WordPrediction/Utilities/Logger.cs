using System;
using ZalreRia.SharedComponents.Logging;

namespace ZalreRia.SharedComponents.WordPrediction.Utilities
{
    /// <summary>
    /// Word prediction's log, written to the shared log.
    /// </summary>
    public static class Logger
    {
        public static void Log(string message)
        {
            Logging.Log.Info(message);
        }

        public static void Debug(string message)
        {
            Logging.Log.Debug(message);
        }

        public static void Warning(string message)
        {
            Logging.Log.Warn(message);
        }

        public static void Error(string message, Exception exception = null)
        {
            Logging.Log.Error(message, exception);
        }
    }
}
