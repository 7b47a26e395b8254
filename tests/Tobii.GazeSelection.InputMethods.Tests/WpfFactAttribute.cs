namespace Tobii.GazeSelection.InputMethods.Tests
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Windows.Threading;
    using Xunit;

    /// <summary>
    /// A fact that needs WPF (the fixation trigger measures gaze angles with PresentationCore's
    /// Media3D types; the eye tracking engine contract names a PresentationFramework window);
    /// where it is missing, as under Mono, the test is reported as skipped.
    /// </summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (Type.GetType("System.Windows.Window, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
            {
                Skip = "WPF is not available here.";
            }
        }

        /// <summary>
        /// Runs a fact's body on a thread of its own with a user interface apartment, as WPF
        /// windows and dispatchers need, and rethrows what it throws.
        /// </summary>
        public static void RunOnUserInterfaceThread(Action action)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    failure = e;
                }
                finally
                {
                    Dispatcher.CurrentDispatcher.InvokeShutdown();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }
    }
}
