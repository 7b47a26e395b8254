using System.Threading;
using System.Windows.Threading;

namespace Tobii.QuavaRia.Utilities.Threading
{
    /// <summary>
    /// A background thread that runs its own dispatcher; work is sent to it through Dispatcher, and
    /// Dispatcher.BeginInvokeShutdown ends it.
    /// </summary>
    public sealed class DispatcherThread
    {
        public DispatcherThread(string name)
        {
            using (var started = new ManualResetEvent(false))
            {
                var thread = new Thread(() =>
                    {
                        Dispatcher = Dispatcher.CurrentDispatcher;
                        started.Set();
                        Dispatcher.Run();
                    });
                thread.Name = name;
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                started.WaitOne();
            }
        }

        public Dispatcher Dispatcher { get; private set; }
    }
}
