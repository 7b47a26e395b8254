using System;
using System.Diagnostics;
using System.Threading;

namespace Tobii.QuavaRia.Server.Platform
{
    /// <summary>
    /// Watches for the eye control built into Windows, which competes with the server for the eye
    /// tracker: IsRunning tells whether it runs, and WindowsEyeControlSettingsChanged is raised when
    /// it is started or stopped.
    /// </summary>
    public sealed class WindowsEyeControl : IDisposable
    {
        private const string ProcessName = "EyeControl";
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(5);

        private readonly Timer _timer;
        private bool _isRunning;

        public WindowsEyeControl()
        {
            _isRunning = QueryIsRunning();
            _timer = new Timer(OnTimer, null, PollInterval, PollInterval);
        }

        public event EventHandler WindowsEyeControlSettingsChanged;

        public bool IsRunning
        {
            get { return _isRunning; }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }

        private void OnTimer(object state)
        {
            bool isRunning = QueryIsRunning();
            if (isRunning == _isRunning)
            {
                return;
            }

            _isRunning = isRunning;
            EventHandler handler = WindowsEyeControlSettingsChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static bool QueryIsRunning()
        {
            Process[] processes = Process.GetProcessesByName(ProcessName);
            foreach (Process process in processes)
            {
                process.Dispose();
            }

            return processes.Length > 0;
        }
    }
}
