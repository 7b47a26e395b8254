using System;
using System.Runtime.InteropServices;
using Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.Server.Platform
{
    /// <summary>
    /// Tells Windows that the user is active while the eye tracker sees the user, so the display
    /// neither dims nor turns off under the user's gaze; when the user leaves, Windows' own idle
    /// timers apply again.
    /// </summary>
    internal sealed class WindowsActivityReporter
    {
        private const uint EsContinuous = 0x80000000;
        private const uint EsSystemRequired = 0x00000001;
        private const uint EsDisplayRequired = 0x00000002;

        private readonly IErrorReportingService _errorReportingService;

        public WindowsActivityReporter(IErrorReportingService errorReportingService)
        {
            _errorReportingService = errorReportingService;
        }

        public void ReportActivity(bool userIsPresent)
        {
            uint state = userIsPresent ? EsContinuous | EsSystemRequired | EsDisplayRequired : EsContinuous;
            try
            {
                if (SetThreadExecutionState(state) == 0)
                {
                    _errorReportingService.LogWarn("Could not report the user's activity to Windows.");
                }
            }
            catch (Exception ex)
            {
                _errorReportingService.LogWarn("Could not report the user's activity to Windows.", ex);
            }
        }

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);
    }
}
