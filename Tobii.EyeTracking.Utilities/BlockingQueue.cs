using System;
using System.Collections.Generic;
using System.Threading;

namespace Tobii.EyeTracking.Utilities
{
    /// <summary>
    /// A queue whose Dequeue waits until an item is enqueued. Once disposed, waiting and later
    /// calls to Dequeue return the default value at once.
    /// </summary>
    public class BlockingQueue<T> : IDisposable
    {
        private readonly Queue<T> _queue = new Queue<T>();
        private bool _isDisposed;

        public void Enqueue(T item) {
            lock (_queue) {
                _queue.Enqueue(item);
                Monitor.Pulse(_queue);
            }
        }

        public T Dequeue() {
            lock (_queue) {
                while (_queue.Count == 0 && !_isDisposed) {
                    Monitor.Wait(_queue);
                }
                return _isDisposed ? default(T) : _queue.Dequeue();
            }
        }

        public void Clear() {
            lock (_queue) {
                _queue.Clear();
            }
        }

        public void Dispose() {
            lock (_queue) {
                _isDisposed = true;
                _queue.Clear();
                Monitor.PulseAll(_queue);
            }
        }
    }
}
