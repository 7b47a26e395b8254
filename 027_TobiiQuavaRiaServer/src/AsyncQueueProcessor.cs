using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Tobii.QuavaRia.Server
{
    /// <summary>
    /// Runs the delegates it is given one after another, in the order added, on its own thread, so
    /// the caller does not wait for them.
    /// </summary>
    public sealed class AsyncQueueProcessor<T> : IDisposable where T : Delegate
    {
        private readonly BlockingCollection<T> _queue = new BlockingCollection<T>();
        private readonly Thread _thread;

        public AsyncQueueProcessor(string name)
        {
            _thread = new Thread(Process) { Name = name, IsBackground = true };
            _thread.Start();
        }

        public void Add(T item)
        {
            _queue.Add(item);
        }

        public void Dispose()
        {
            _queue.CompleteAdding();
            _thread.Join(1000);
        }

        private void Process()
        {
            foreach (T item in _queue.GetConsumingEnumerable())
            {
                item.DynamicInvoke();
            }
        }
    }
}
