using System;
using System.Collections.Generic;
using System.Globalization;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// Passes every message at or above Level to each logger added; a logger that throws is
    /// skipped so that logging never breaks the caller.
    /// </summary>
    public class ErrorReportingService : IErrorReportingService
    {
        private readonly List<ILog> _loggers = new List<ILog>();
        private readonly Dictionary<string, long> _logarithmicCounts = new Dictionary<string, long>();
        private readonly object _lock = new object();

        public ErrorReportingService()
        {
            Level = LogLevel.Info;
        }

        public LogLevel Level { get; set; }

        public void AddLogger(ILog logger)
        {
            if (logger == null)
                throw new ArgumentNullException("logger");

            lock (_lock)
                _loggers.Add(logger);
        }

        public void LogDebug(string message) { Write(LogLevel.Debug, message, null); }
        public void LogDebug(string message, Exception exception) { Write(LogLevel.Debug, message, exception); }
        public void LogDebugFormat(string format, params object[] args) { Write(LogLevel.Debug, Format(format, args), null); }

        public void LogInfo(string message) { Write(LogLevel.Info, message, null); }
        public void LogInfo(string message, Exception exception) { Write(LogLevel.Info, message, exception); }
        public void LogInfoFormat(string format, params object[] args) { Write(LogLevel.Info, Format(format, args), null); }
        public void LogInfoFormat(Exception exception, string format, params object[] args) { Write(LogLevel.Info, Format(format, args), exception); }

        public void LogWarn(string message) { Write(LogLevel.Warn, message, null); }
        public void LogWarn(string message, Exception exception) { Write(LogLevel.Warn, message, exception); }
        public void LogWarnFormat(string format, params object[] args) { Write(LogLevel.Warn, Format(format, args), null); }
        public void LogWarnFormat(Exception exception, string format, params object[] args) { Write(LogLevel.Warn, Format(format, args), exception); }

        public void LogWarnLogarithmic(string message, Exception exception)
        {
            long count;
            lock (_lock)
            {
                _logarithmicCounts.TryGetValue(message, out count);
                _logarithmicCounts[message] = ++count;
            }

            // Logged at the 1st, 2nd, 4th, 8th... occurrence.
            if ((count & (count - 1)) == 0)
                Write(LogLevel.Warn, string.Format(CultureInfo.InvariantCulture, "{0} (occurrence {1})", message, count), exception);
        }

        public void LogError(string message) { Write(LogLevel.Error, message, null); }
        public void LogError(string message, Exception exception) { Write(LogLevel.Error, message, exception); }
        public void LogErrorFormat(string format, params object[] args) { Write(LogLevel.Error, Format(format, args), null); }
        public void LogErrorFormat(Exception exception, string format, params object[] args) { Write(LogLevel.Error, Format(format, args), exception); }

        public void LogFatal(string message, Exception exception) { Write(LogLevel.Fatal, message, exception); }

        private static string Format(string format, object[] args)
        {
            try
            {
                return string.Format(CultureInfo.InvariantCulture, format, args);
            }
            catch (FormatException)
            {
                return format;
            }
        }

        private void Write(LogLevel level, string message, Exception exception)
        {
            if (level < Level)
                return;

            ILog[] loggers;
            lock (_lock)
                loggers = _loggers.ToArray();

            foreach (var logger in loggers)
            {
                try
                {
                    switch (level)
                    {
                        case LogLevel.Debug: logger.Debug(message, exception); break;
                        case LogLevel.Info: logger.Info(message, exception); break;
                        case LogLevel.Warn: logger.Warn(message, exception); break;
                        case LogLevel.Error: logger.Error(message, exception); break;
                        default: logger.Fatal(message, exception); break;
                    }
                }
                catch (Exception)
                {
                    // A failing logger must not break the caller.
                }
            }
        }
    }
}
