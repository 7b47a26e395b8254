using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Tobii.QuavaRia.Common;

namespace ZalreRia.SharedComponents.Logging
{
    /// <summary>
    /// The application log. Configure names the application; its lines then go to
    /// %LOCALAPPDATA%\ZalreRia\&lt;name&gt;\&lt;name&gt;.log. Until then they go to the trace listeners.
    /// </summary>
    public static class Log
    {
        private static readonly object SyncRoot = new object();
        private static readonly Dictionary<string, int> LogarithmicCounts = new Dictionary<string, int>();
        private static string _logFilePath;
        private static IErrorReportingService _errorReportingService;

        /// <summary>
        /// The suite's error reporting service, writing to this log.
        /// </summary>
        public static IErrorReportingService ErrorReportingService
        {
            get
            {
                lock (SyncRoot)
                {
                    if (_errorReportingService == null)
                    {
                        var service = new Tobii.QuavaRia.Common.ErrorReportingService();
                        service.AddLogger(new LogTarget());
                        _errorReportingService = service;
                    }

                    return _errorReportingService;
                }
            }
        }

        public static void Configure(string applicationName)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZalreRia", applicationName);
            Directory.CreateDirectory(folder);
            lock (SyncRoot)
            {
                _logFilePath = Path.Combine(folder, applicationName + ".log");
            }
        }

        public static void Debug(string message, Exception exception = null)
        {
            Write("DEBUG", message, exception);
        }

        public static void Info(string message, Exception exception = null)
        {
            Write("INFO", message, exception);
        }

        public static void Warn(string message, Exception exception = null)
        {
            Write("WARN", message, exception);
        }

        public static void Error(string message, Exception exception = null)
        {
            Write("ERROR", message, exception);
        }

        public static void Fatal(string message, Exception exception = null)
        {
            Write("FATAL", message, exception);
        }

        /// <summary>
        /// For errors that may repeat fast: the same message is written on its 1st, 2nd, 4th, 8th...
        /// occurrence, with the count.
        /// </summary>
        public static void ErrorLogarithmic(string message, Exception exception = null)
        {
            int count;
            lock (SyncRoot)
            {
                LogarithmicCounts.TryGetValue(message, out count);
                LogarithmicCounts[message] = ++count;
            }

            if ((count & (count - 1)) == 0)
            {
                Write("ERROR", string.Format(CultureInfo.InvariantCulture, "{0} (occurrence {1})", message, count), exception);
            }
        }

        private static void Write(string level, string message, Exception exception)
        {
            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}",
                DateTime.Now, level, message, exception == null ? string.Empty : Environment.NewLine + exception);
            lock (SyncRoot)
            {
                if (_logFilePath == null)
                {
                    System.Diagnostics.Trace.WriteLine(line);
                    return;
                }

                try
                {
                    File.AppendAllText(_logFilePath, line + Environment.NewLine);
                }
                catch (IOException)
                {
                    System.Diagnostics.Trace.WriteLine(line);
                }
            }
        }
    
        private class LogTarget : ILog
        {
            public void Debug(object message, Exception e) { Write("DEBUG", Convert.ToString(message, CultureInfo.InvariantCulture), e); }
            public void Info(object message, Exception e) { Write("INFO", Convert.ToString(message, CultureInfo.InvariantCulture), e); }
            public void Warn(object message, Exception e) { Write("WARN", Convert.ToString(message, CultureInfo.InvariantCulture), e); }
            public void Error(object message, Exception e) { Write("ERROR", Convert.ToString(message, CultureInfo.InvariantCulture), e); }
            public void Fatal(object message, Exception e) { Write("FATAL", Convert.ToString(message, CultureInfo.InvariantCulture), e); }
        }
    }
}
