/*
 * Logger that writes each message, followed by its whole inner-exception chain, as an entry in the
 * Windows event log under the source name given at construction. Debug and Info map to Information
 * entries, Warn maps to Warning, and Error and Fatal both map to Error. Write failures reported as
 * Win32Exception are dropped, so that exception never reaches callers.
 */
namespace Tobii.QuavaRia.EyeControlOptions.Utilities.Logging
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using Common;

    internal sealed class EventViewerLogger : ILog, IDisposable
    {
        private readonly string _log;

        private readonly EventLog _eventLog;

        public EventViewerLogger(string log)
        {
            if (string.IsNullOrEmpty(log))
            {
                // Empty names are rejected too, with the same ArgumentNullException.
                throw new ArgumentNullException("log");
            }

            _log = log;

            _eventLog = new EventLog();
            _eventLog.Source = _log;

            // The constructor writes one Information entry itself, so creating a logger leaves a
            // record.
            WriteEntry("Event Viewer logging initialized", EventLogEntryType.Information);
        }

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

        public void Debug(object message, Exception e)
        {
            // Convert.ToString turns a null message into an empty string, so only the exception
            // details remain.
            string logMessage = GetFormatLogEntry(Convert.ToString(message), e);

            WriteEntry(logMessage, EventLogEntryType.Information);
        }

        public void Info(object message, Exception e)
        {
            string logMessage = GetFormatLogEntry(Convert.ToString(message), e);

            WriteEntry(logMessage, EventLogEntryType.Information);
        }

        public void Warn(object message, Exception e)
        {
            string logMessage = GetFormatLogEntry(Convert.ToString(message), e);

            WriteEntry(logMessage, EventLogEntryType.Warning);
        }

        public void Error(object message, Exception e)
        {
            string logMessage = GetFormatLogEntry(Convert.ToString(message), e);

            WriteEntry(logMessage, EventLogEntryType.Error);
        }

        public void Fatal(object message, Exception e)
        {
            string logMessage = GetFormatLogEntry(Convert.ToString(message), e);

            WriteEntry(logMessage, EventLogEntryType.Error);
        }

        private void WriteEntry(string message, EventLogEntryType type)
        {
            try
            {
                if (_eventLog != null)
                {
                    _eventLog.WriteEntry(message, type);
                }
            }
            catch (Win32Exception)
            {
            }
        }

        private string GetFormatLogEntry(String message, Exception e)
        {
            string logMessage = message;
            // Example: the message "Save failed" with an IOException wrapping an
            // UnauthorizedAccessException yields the message, then a blank line with the
            // IOException's type, message and stack trace, then the same for the inner exception.
            for (Exception ei = e; ei != null; ei = ei.InnerException)
            {
                logMessage += Environment.NewLine + Environment.NewLine + ei.GetType() + ": " + ei.Message + Environment.NewLine + ei.StackTrace;
            }

            return logMessage;
        }
    }
}
