using System;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// Logging facade of the suite: every message is passed on to the loggers that were added,
    /// when its level is at or above the current level.
    /// </summary>
    public interface IErrorReportingService
    {
        LogLevel Level { get; set; }

        void AddLogger(ILog logger);

        void LogDebug(string message);
        void LogDebug(string message, Exception exception);
        void LogDebugFormat(string format, params object[] args);

        void LogInfo(string message);
        void LogInfo(string message, Exception exception);
        void LogInfoFormat(string format, params object[] args);
        void LogInfoFormat(Exception exception, string format, params object[] args);

        void LogWarn(string message);
        void LogWarn(string message, Exception exception);
        void LogWarnFormat(string format, params object[] args);
        void LogWarnFormat(Exception exception, string format, params object[] args);

        /// <summary>
        /// Logs a warning that may repeat often: the 1st, 2nd, 4th, 8th... occurrence of the
        /// same message is logged, with the number of occurrences.
        /// </summary>
        void LogWarnLogarithmic(string message, Exception exception);

        void LogError(string message);
        void LogError(string message, Exception exception);
        void LogErrorFormat(string format, params object[] args);
        void LogErrorFormat(Exception exception, string format, params object[] args);

        void LogFatal(string message, Exception exception);
    }
}
