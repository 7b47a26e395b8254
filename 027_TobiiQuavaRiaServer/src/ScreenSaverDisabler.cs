/*
 * Temporarily turns off the Windows screen saver and later puts back the setting found at
 * construction. Each call to DisableTheScreenSaverForAWhile kills a running screen saver, disables
 * it if enabled, and restarts a one-shot 30 second timer. The original setting is restored when
 * that timer fires without another call, or on Dispose. Only the first failure to change the
 * setting is logged.
 */
using System;
using System.Timers;
using Timer = System.Timers.Timer;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.PlatformServices;
using Tobii.QuavaRia.PlatformServices.Win32;

namespace Tobii.QuavaRia.Server
{
    sealed class ScreenSaverDisabler : IDisposable
    {
        const double MillisecondsBeforeReenabling = 30000; // 30 seconds

        readonly IErrorReportingService _errorReportingService;
        /// <summary>
        /// Captured once, so every restore goes back to this value even if the setting changes
        /// later.
        /// </summary>
        readonly bool _enabledInitially;
        bool _haveLoggedSetScreenSaverError;
        Timer _timer = new Timer();
        
        public ScreenSaverDisabler(IErrorReportingService errorReportingService)
        {
            _errorReportingService = errorReportingService;
            _enabledInitially = WindowsScreenSaver.IsEnabled;

            _timer.Elapsed += new ElapsedEventHandler((s, e) => RestoreScreenSaverSetting());
            _timer.Interval = MillisecondsBeforeReenabling;
            // One-shot, so the timer restores the setting once per countdown.
            _timer.AutoReset = false;
        }

        void Dispose(bool disposing)
        {
            if(disposing)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                }
                // Disposal restores the setting immediately instead of waiting for a pending
                // countdown.
                RestoreScreenSaverSetting();
            }

            _timer = null;
        }

        public void DisableTheScreenSaverForAWhile()
        {
            // Stopping before starting restarts the countdown, so repeated calls within 30 seconds
            // keep pushing the restore back.
            _timer.Stop();
            if (WindowsScreenSaver.IsEnabled)
            {
                // Only acts when the screen saver is enabled; otherwise the call just restarts the
                // countdown.
                WindowsScreenSaver.Kill();
                SetScreenSaverState(false);
            }
            _timer.Start();
        }

        public void RestoreScreenSaverSetting()
        {
            SetScreenSaverState(_enabledInitially);
        }

        void SetScreenSaverState(bool isEnabled)
        {
            try
            {
                WindowsScreenSaver.IsEnabled = isEnabled;
            }
            catch (PlatformServicesException e)
            {
                if (!_haveLoggedSetScreenSaverError) // only log once or we could flood the log if it happens frequently.
                {
                    _errorReportingService.LogError("Failed to set screen saver enabled to " + isEnabled, e);
                    _haveLoggedSetScreenSaverError = true;
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
