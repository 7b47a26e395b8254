using Tobii.QuavaRia.PlatformServices.Interop;

namespace Tobii.QuavaRia.Utilities.Threading
{
    /// <summary>
    /// A background thread that runs its own dispatcher; work is sent to it through Dispatcher, and
    /// Dispatcher.BeginInvokeShutdown ends it.
    /// </summary>
    public sealed class DispatcherThread : DispatcherContext
    {
        public DispatcherThread(string name)
            : base(name)
        {
        }
    }
}
