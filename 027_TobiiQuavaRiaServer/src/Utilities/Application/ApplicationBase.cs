using System;
using System.Windows;

namespace Tobii.QuavaRia.Utilities.Application
{
    /// <summary>
    /// Base of the suite's WPF programs: on start-up it initializes the program, on exit it cleans
    /// up, and a failure in either goes to OnUnhandledException.
    /// </summary>
    public abstract class ApplicationBase : System.Windows.Application
    {
        public virtual void LoadApplicationResources()
        {
        }

        public virtual void ParseArguments(string[] args)
        {
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                Initialize();
            }
            catch (Exception exception)
            {
                OnUnhandledException(exception);
                Shutdown(-1);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                CleanUp();
            }
            catch (Exception exception)
            {
                OnUnhandledException(exception);
            }

            base.OnExit(e);
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void CleanUp()
        {
        }

        protected virtual void OnUnhandledException(Exception ex)
        {
        }
    }
}
