/*
 * WPF application base that hooks both unhandled-exception paths and runs subclass hooks around
 * startup and exit. OnStartup calls Initialize and then ParseArguments, and OnExit calls CleanUp
 * before the base exit logic. Every caught or unhandled exception is logged as fatal through a
 * lazily created error reporting service and then passed to the overridable OnUnhandledException,
 * which shows it in a dialog.
 */
namespace Tobii.QuavaRia.EyeControlOptions.Utilities
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using Microsoft.Win32;
    using System.Windows.Threading;
    using Common;
    using Common.Logging;
    using Win32;

    public class ApplicationBase : Application
    {
        private IErrorReportingService _errorReportingService;

        public ApplicationBase()
        {
            // Both handlers are attached in the constructor, so they are active before OnStartup
            // and any of the hooks run.
            this.DispatcherUnhandledException += this.ApplicationDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += this.CurrentDomainOnUnhandledException;
        }

        protected IErrorReportingService ErrorReportingService
        {
            get { return _errorReportingService ?? (_errorReportingService = new ErrorReportingService()); }
        }

        /// <summary>
        /// When set, this text replaces the message shown for a pipe timeout to the service; left
        /// empty, the raw exception message is shown.
        /// </summary>
        protected string ServerCommunicationTimeoutFriendlyMessage { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Forces software rendering for all WPF content in this process.
            RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;

            try
            {
                // Initialize runs before ParseArguments, so argument handling can rely on what
                // setup prepared; a throw from either skips the rest, shows the error and shuts
                // the application down with exit code -1.
                this.Initialize();
                this.ParseArguments(e.Args);                
            }
            catch (Exception exception)
            {
                if (this.ErrorReportingService != null)
                {
                    this.ErrorReportingService.LogFatal("Exception in OnStartup", exception);
                }

                this.OnUnhandledException(exception);

                this.Shutdown(-1);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // A failure in CleanUp is logged and shown, but it does not stop base.OnExit from
                // running.
                this.CleanUp();
            }
            catch (Exception exception)
            {
                if (this.ErrorReportingService != null)
                {
                    this.ErrorReportingService.LogFatal("Exception in OnExit", exception);
                }

                this.OnUnhandledException(exception);
            }

            base.OnExit(e);
        }

        private void ApplicationDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Exception ex = e.Exception;
            this.ErrorReportingService.LogFatal("Unhandled exception", ex);

            this.OnUnhandledException(ex);

            // Marking the exception handled keeps the application running after the dialog is
            // closed.
            e.Handled = true;            
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            Exception ex = unhandledExceptionEventArgs.ExceptionObject as Exception;
            this.ErrorReportingService.LogFatal("Unhandled appdomain exception", ex);

            this.OnUnhandledException(ex);
        }

        protected virtual void Initialize()
        {
        }      

        protected virtual void CleanUp()
        {
        }

        public virtual void ParseArguments(string[] args)
        {
        }
    
        public virtual void LoadApplicationResources()
        {
        }

        /// <summary>
        /// resourceFile is a relative URI; the dictionary is appended, so its keys take precedence
        /// over same-named keys in dictionaries merged earlier.
        /// </summary>
        protected void LoadResourceDictionary(string resourceFile)
        {
            var resourceDict = new ResourceDictionary
            {
                Source = new Uri(resourceFile, UriKind.Relative),
            };

            this.Resources.MergedDictionaries.Add(resourceDict);
        }

        protected virtual void OnUnhandledException(Exception ex)
        {
            Exception baseException = ex;
            // Walks to the innermost exception, so a TargetInvocationException wrapping a
            // TimeoutException is reported with the TimeoutException's message.
            while (baseException.InnerException != null)
            {
                baseException = baseException.InnerException;
            }

            string errorMessageText = baseException.Message;

            if (errorMessageText != null)
            {
                // Overwrite default server comm exception message with our own friendly version
                if (baseException is TimeoutException && errorMessageText.StartsWith("This request operation sent to net.pipe://localhost/EyeControlService") && !string.IsNullOrEmpty(this.ServerCommunicationTimeoutFriendlyMessage))
                {
                    // Only a timeout whose message starts with the service pipe's request prefix
                    // is replaced, and only when a friendly message has been set.
                    errorMessageText = this.ServerCommunicationTimeoutFriendlyMessage;
                }
            }

            MessageBox.Show(errorMessageText, "Internal Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
