using System;
using System.ComponentModel;
using System.Diagnostics;
using Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.Server.Logging
{
    /// <summary>
    /// Logger class that will write to the event viewer.
    /// Note that default windows logging handling of logs are not supported. I.e. verbose logging, log rotation,
    /// max number of backups etc are not supported by this logger class.
    /// </summary>
    internal sealed class EventViewerLogger : ILog, IDisposable
    {
        #region Private members

        private readonly string _log;
        private readonly IEventLog _eventLog;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="log">The log under witch this source will write this log</param>
        public EventViewerLogger(string log)
        {
            
            if (string.IsNullOrEmpty(log))
            {
                throw new ArgumentNullException("log");
            }

            _log = log;
            _eventLog = new EventLogWrapper(new System.Diagnostics.EventLog());

            _eventLog.Source = _log;

            WriteEntry("Event Viewer logging initialized", EventLogEntryType.Information);
        }

        #endregion

        #region Dispose

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                _eventLog.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region ILog implementation

        /// <summary>
        /// Debug log, verbose log
        /// </summary>
        public void Debug(object message, Exception e)
        {
            var messageString = GetFormatLogEntry(message?.ToString(), e);
            WriteEntry(messageString, EventLogEntryType.Information);
        }

        /// <summary>
        /// Info log
        /// </summary>
        public void Info(object message, Exception e)
        {
            var messageString = GetFormatLogEntry(message?.ToString(), e);
            WriteEntry(messageString, EventLogEntryType.Information);
        }

        /// <summary>
        /// Warning log
        /// </summary>
        public void Warn(object message, Exception e)
        {
            var messageString = GetFormatLogEntry(message?.ToString(), e);
            WriteEntry(messageString, EventLogEntryType.Warning);
        }

        /// <summary>
        /// Error log
        /// </summary>
        public void Error(object message, Exception e)
        {
            var messageString = GetFormatLogEntry(message?.ToString(), e);
            WriteEntry(messageString, EventLogEntryType.Error);
        }

        /// <summary>
        /// Fatal log, log level with hightest sevierity
        /// </summary>
        public void Fatal(object message, Exception e)
        {
            var messageString = GetFormatLogEntry(message?.ToString(), e);
            WriteEntry(messageString, EventLogEntryType.Error);

        }

        #endregion

        #region Private methods

        /// <summary>
        /// Write entry to the event log
        /// </summary>
        private void WriteEntry(string message, EventLogEntryType type)
        {
            try
            {
                _eventLog?.WriteEntry(0, message, type);
            }
            catch (Win32Exception)
            {
                // nothing can be done just continue
            }
        }
        /// <summary>
        /// Format the log entry to best of this loggers abilities based on message and exception and inner exceptions
        /// </summary>
        /// <param name="message">Log message</param>
        /// <param name="e">Exception details</param>
        /// <returns>A long description of the log</returns>
        private string GetFormatLogEntry(string message, Exception e)
        {
            var messageString = message;
            for (var exception = e; exception != null; exception = exception.InnerException)
            {
                messageString = messageString + System.Environment.NewLine + System.Environment.NewLine + exception.GetType() +
                ": " + exception.Message + System.Environment.NewLine + exception.StackTrace;
            }

            
            return messageString;

        }
        #endregion
    }
}
