using System;
using System.Diagnostics;
using System.IO;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.WindowsControl.GazeSelection
{
    /// <summary>
    /// The GazeSelection front end of windows control: while windows control is enabled in
    /// GazeSelection mode the GazeSelection program runs; when either is switched off, it is closed.
    /// </summary>
    public class GazeSelectionServer : IDisposable
    {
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
            Update();
        }

        public void Dispose()
        {
            _server.IsWindowsControlEnabledChanged -= OnServerStateChanged;
            _server.CurrentWindowsControlModeChanged -= OnServerStateChanged;
            Stop();
        }

        private void OnServerStateChanged(object sender, EventArgs e)
        {
            Update();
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

            string path = PathsAndConstants.GazeSelectionExecutableLocation;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                _errorReportingService.LogWarnFormat("GazeSelection is not installed (path: {0}).", path);
                return;
            }

            try
            {
                _process = Process.Start(path);
            }
            catch (Exception ex)
            {
                _errorReportingService.LogWarn("Could not start GazeSelection.", ex);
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
                if (!_process.HasExited && !_process.CloseMainWindow())
                {
                    _process.Kill();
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
