using System;
using System.Threading;
using System.Windows.Threading;

namespace Tobii.QuavaRia.PlatformServices.Interop
{
    /// <summary>
    /// A thread of its own running a dispatcher loop, for work (such as hooks) that needs a thread
    /// that pumps messages.
    /// </summary>
    public class DispatcherContext : IDisposable
    {
        private readonly Thread _thread;

        public DispatcherContext(string threadName)
        {
            using (var started = new ManualResetEvent(false))
            {
                _thread = new Thread(() =>
                {
                    Dispatcher = Dispatcher.CurrentDispatcher;
                    started.Set();
                    Dispatcher.Run();
                });
                _thread.Name = threadName;
                _thread.IsBackground = true;
                _thread.SetApartmentState(ApartmentState.STA);
                _thread.Start();
                started.WaitOne();
            }
        }

        /// <summary>
        /// Gets the dispatcher of the context's thread.
        /// </summary>
        public Dispatcher Dispatcher { get; private set; }

        public void Dispose()
        {
            if (Dispatcher != null && !Dispatcher.HasShutdownStarted)
            {
                Dispatcher.InvokeShutdown();
                _thread.Join();
            }
        }
    }
}
