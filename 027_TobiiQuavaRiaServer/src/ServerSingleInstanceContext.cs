/*
 * Starts the server as a single instance. Run asks IsAlreadyRunning about the given id; if it
 * reports true, the arguments and id go to ForwardArgs and nothing else starts, otherwise logging
 * is set up and the server application is built and run. GlobalInitialize creates the error
 * reporting service and attaches an event-log logger and a file logger, each in its own try block
 * so that one failing leaves the other and startup unaffected.
 */
using System;
using System.Reflection;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Forms;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Logging;
using Tobii.QuavaRia.Server.Logging;
using MessageBox = System.Windows.MessageBox;
using IErrorReportingService = Tobii.QuavaRia.Common.IErrorReportingService;

namespace Tobii.QuavaRia.Server
{
    internal class ServerSingleInstanceContext : Tobii.QuavaRia.Common.SingleInstanceApplication.SingleInstanceContext
    {
        private IErrorReportingService _errorReportingService;
        private ServerApplication _serverApplication;

        public ServerSingleInstanceContext()
        {
        }

        public void Run(string[] args, string uniqueId)
        {
            if(IsAlreadyRunning(uniqueId))
            {
                ForwardArgs(args, uniqueId);
            }
            else
            {
                // Must come first, because it creates the error reporting service that the server
                // application receives in its constructor.
                GlobalInitialize();

                _serverApplication = new ServerApplication(_errorReportingService);
                // Resources are loaded before Run so they are in place once the application
                // starts.
                _serverApplication.LoadApplicationResources();
                _serverApplication.Run();
            }
        }

        protected void GlobalInitialize()
        {
            _errorReportingService = new ErrorReportingService();

            // Initialize event logger
            try
            {
                // A SecurityException from here is swallowed silently, while any other exception
                // shows a message box; startup continues in both cases.
                EventViewerLogger evLogger = new EventViewerLogger(PathsAndConstants.ServerEventLog);
                _errorReportingService.AddLogger(evLogger);
                // Reached only if the event-log logger was created and added.
                ZalreRia.SharedComponents.Logging.Log.Configure(PathsAndConstants.ServerEventLog);
            }
            catch (System.Security.SecurityException)
            {
                // Not much to do if it fails.
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format("{0}{1}{1}Additional info: {2}", "Error initializing EventViewer logging. The application will start but EventViewer logging will not be available.", Environment.NewLine, ex.Message), "Log init failed", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Initialize file logging
            try
            {
                // The logger receives the executing assembly's full name, its runtime version and
                // the server log folder.
                FileLogger fileLogger = new FileLogger(System.Reflection.Assembly.GetExecutingAssembly().FullName, Assembly.GetExecutingAssembly().ImageRuntimeVersion, PathsAndConstants.ServerLogFolder);
                _errorReportingService.AddLogger(fileLogger);
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format("{0}{1}{1}Additional info: {2}", "Error initializing file logging. The application will start but file logging will not be available.", Environment.NewLine, ex.Message), "Log init failed", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
    }
}
