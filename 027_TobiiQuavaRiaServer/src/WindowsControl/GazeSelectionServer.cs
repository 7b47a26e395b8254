using System;
using System.Diagnostics;
using System.IO;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.WindowsControl.GazeSelection
{
    /// <summary>
    /// The GazeSelection front end of windows control: while windows control is enabled in
    /// GazeSelection mode the GazeSelection program runs; when either is switched off, it is closed.
    /// A client's request to show the keyboard starts the program with its keyboard options; a
    /// running program receives them from the new start, and so its shutdown option.
    /// </summary>
    public class GazeSelectionServer : IDisposable
    {
        private const int ShutdownTimeoutMs = 5000;

        private readonly IServerFacade _server;
        private readonly IErrorReportingService _errorReportingService;
        private Process _process;

        public GazeSelectionServer(IServerFacade serverFacade, IErrorReportingService errorReportingService)
        {
            if (serverFacade == null)
            {
                throw new ArgumentNullException("serverFacade");
            }

            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }

            _server = serverFacade;
            _errorReportingService = errorReportingService;
            _server.IsWindowsControlEnabledChanged += OnServerStateChanged;
            _server.CurrentWindowsControlModeChanged += OnServerStateChanged;
            _server.ShowKeyboard += OnShowKeyboard;
            Update();
        }

        public void Dispose()
        {
            _server.IsWindowsControlEnabledChanged -= OnServerStateChanged;
            _server.CurrentWindowsControlModeChanged -= OnServerStateChanged;
            _server.ShowKeyboard -= OnShowKeyboard;
            Stop();
        }

        private void OnServerStateChanged(object sender, EventArgs e)
        {
            Update();
        }

        private void OnShowKeyboard(object sender, ShowKeyboardRequestedArgs e)
        {
            var arguments = "-keyboard";
            if (e.Dock.HasValue)
            {
                arguments += e.Dock.Value == WindowsControlKeyboardDockSide.Top ? " -keyboarddock top" : " -keyboarddock bottom";
            }

            if (e.CloseOnEnterClick)
            {
                arguments += " -closekeyboardonenter";
            }

            Launch(arguments);
        }

        private void Update()
        {
            if (_server.IsWindowsControlEnabled && _server.CurrentWindowsControlMode == WindowsControlMode.GazeSelection)
            {
                Start();
            }
            else
            {
                Stop();
            }
        }

        private void Start()
        {
            if (_process != null && !_process.HasExited)
            {
                return;
            }

            _process = Launch(string.Empty);
        }

        private Process Launch(string arguments)
        {
            string path = PathsAndConstants.GazeSelectionExecutableLocation;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                _errorReportingService.LogWarnFormat("GazeSelection is not installed (path: {0}).", path);
                return null;
            }

            try
            {
                // The program composes its parts from its working folder.
                return Process.Start(new ProcessStartInfo(path, arguments) { WorkingDirectory = Path.GetDirectoryName(path) });
            }
            catch (Exception ex)
            {
                _errorReportingService.LogWarn("Could not start GazeSelection.", ex);
                return null;
            }
        }

        private void Stop()
        {
            if (_process == null)
            {
                return;
            }

            try
            {
                if (!_process.HasExited)
                {
                    // The program shuts down, saving its settings, when a new start passes it the
                    // option; it is killed only when it has not ended in time.
                    using (Launch("-shutdown"))
                    {
                    }

                    if (!_process.WaitForExit(ShutdownTimeoutMs))
                    {
                        _process.Kill();
                    }
                }
            }
            catch (Exception ex)
            {
                _errorReportingService.LogWarn("Could not close GazeSelection.", ex);
            }

            _process.Dispose();
            _process = null;
        }
    }
}
