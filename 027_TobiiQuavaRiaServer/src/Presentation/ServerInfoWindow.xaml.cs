/*
 * Shows one shared server info window bound to a view model; its buttons open the server log, quit
 * through the view model, or start calibration. ShowInfoWindow must be called first, because it
 * stores the error reporting service that the log button uses. Closing the window disposes a
 * disposable data context before base closing runs.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Tobii.QuavaRia.Client;
using Tobii.QuavaRia.Server.Logging;
using Tobii.QuavaRia.Server.PresentationLogic;
using Application = System.Windows.Application;

namespace Tobii.QuavaRia.Server.Presentation
{
    /// <summary>
    /// Interaction logic for ServerInfoWindow.xaml
    /// </summary>
    public partial class ServerInfoWindow
    {
        /// <summary>
        /// Holds at most one window; the Closed handler resets it to null, so the next call builds
        /// a new window.
        /// </summary>
        private static ServerInfoWindow _instance;
        private static Common.IErrorReportingService _errorReportingService;

        public static void ShowInfoWindow(ServerInfoViewModel viewModel, Common.IErrorReportingService errorReportingService)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }
            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }

            // Replaced on every call, even when the window is already open.
            _errorReportingService = errorReportingService;
            
            if (_instance == null)
            {
                _instance = new ServerInfoWindow();
                _instance.Closed += (sender, args) => _instance = null;
            }

            // Each call rebinds the window, so an open window shows the latest view model.
            _instance.DataContext = viewModel;
            _instance.Show();
        }

        public ServerInfoWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // We need to make sure that the event listeners are removed BEFORE the
            // server layer is uninitialized, so the data context is disposed here.
            if (DataContext is IDisposable)
            {
                ((IDisposable)DataContext).Dispose();
                DataContext = null;
            }

            base.OnClosing(e);
        }

        private void ShowLog_Click(object sender, RoutedEventArgs e)
        {
            // Uses the service stored by the most recent ShowInfoWindow call.
            Common.LogForm.ShowLog("Tobii Gaze Interaction Server Log", _errorReportingService);
        }

        private void Quit_Click(object sender, RoutedEventArgs e)
        {
            ((ServerInfoViewModel)DataContext).Quit();
        }

        private void Calibrate_Click(object sender, RoutedEventArgs e)
        {
            Calibration.Calibrate();
        }
    }
}
