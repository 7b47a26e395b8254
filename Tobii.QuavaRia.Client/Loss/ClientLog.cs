using System;
using System.Diagnostics;
using Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.Client.Loss
{
    /// <summary>
    /// The client's log: messages at or below Level go to the error reporting service given to
    /// TecClient, or to the trace when there is none.
    /// </summary>
    public class ClientLog
    {
        private readonly IErrorReportingService _errorReportingService;

        public ClientLog(IErrorReportingService errorReportingService, LogLevel level)
        {
            _errorReportingService = errorReportingService;
            Level = level;
        }

        public LogLevel Level { get; private set; }

        public void LogDebug(string message)
        {
            if (Level < LogLevel.Verbose)
            {
                return;
            }
            if (_errorReportingService != null)
            {
                _errorReportingService.LogDebug(message);
            }
            else
            {
                Trace.WriteLine(message);
            }
        }

        public void LogError(string message, Exception exception)
        {
            if (Level < LogLevel.Error)
            {
                return;
            }
            if (_errorReportingService != null)
            {
                _errorReportingService.LogError(message, exception);
            }
            else
            {
                Trace.TraceError("{0} {1}", message, exception);
            }
        }
    }
}
