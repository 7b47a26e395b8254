/*
 * Runs posted callbacks on one dedicated background thread that is created in the constructor and
 * begins only when Start is called. Post adds work to a locked queue and signals an event. The
 * worker loop moves that queue into a second queue under the lock and runs the callbacks outside
 * it, so Post is not blocked while callbacks run. A post whose state is RealTimeToken.Instance is
 * not queued: it fills a single slot, so only the latest one runs, and it runs before the queued
 * work.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// A SynchronizationContext for use on platforms where built-in SynchronizationContexts are not available.
    /// This implementation has a dedicated thread and custom Post-logic.
    /// </summary>
    internal class FallbackSynchronizationContext : SynchronizationContext, IDisposable
    {
        private readonly Queue<Work> _workQueue;
        /// <summary>
        /// Touched only by the worker thread, so it needs no lock.
        /// </summary>
        private readonly Queue<Work> _offloadQueue;
        private readonly AutoResetEvent _waitHandle;
        private readonly Thread _workerThread;
        // For RealTimeToken posted msgs.
        private SendOrPostCallback _realtimeWork;
        // For RealTimeToken offload.
        private SendOrPostCallback _realtimeOffload;
        private bool _runThread;
        /// <summary>
        /// Holds 0 or 1; set once through Interlocked so the event is closed only once.
        /// </summary>
        private int _disposed;
        
        public FallbackSynchronizationContext()
        {
            _workQueue = new Queue<Work>(100);
            _offloadQueue = new Queue<Work>(100);
            _workerThread = new Thread(HandleWork);
            _workerThread.Name = "FallbackSynchronizationContext Thread";
            _workerThread.IsBackground = true;
            _runThread = true;
            _waitHandle = new AutoResetEvent(false);
        }

        ~FallbackSynchronizationContext()
        {
            Dispose(false);
        }

        public void Start()
        {
            _workerThread.Start();
        }

        public void Stop()
        {
            _runThread = false;
        }

        private void HandleWork()
        {
            // Stop or Dispose ends the loop only when the thread next checks here, which can take
            // up to the 2 second wait.
            while (_runThread && _disposed == 0)
            {
                lock (_workQueue)
                {
                    // Move all queued work to the offload queue and take over any pending real-time callback.
                    while (_workQueue.Count > 0)
                    {
                        _offloadQueue.Enqueue(_workQueue.Dequeue());
                    }

                    if (_realtimeWork != null)
                    {
                        _realtimeOffload = _realtimeWork;
                        _realtimeWork = null;
                    }
                }

                if (_realtimeOffload != null)
                {
                    // The real-time callback gets null, not the token it was posted with.
                    _realtimeOffload(null);
                    _realtimeOffload = null;
                }

                while (_offloadQueue.Count > 0)
                {
                    Work work = _offloadQueue.Dequeue();
                    work.Callback(work.Data);
                }

                try
                {
                    // Waits after having dispatched all the delegates received. Will only wait 2 seconds before
                    // it gives up and just continues with trying to post callbacks.
                    _waitHandle.WaitOne(2000);
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        /// <summary>
        /// If two real-time posts arrive before the worker drains, the second overwrites the first
        /// and only it runs.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_workQueue)
            {
                if (state == RealTimeToken.Instance)
                {
                    _realtimeWork = d;
                }
                else
                {
                    _workQueue.Enqueue(new Work(d, state));
                }
                
                try
                {
                    // Wakes the worker early instead of leaving it in its 2 second wait; the catch
                    // covers an event already closed by Dispose.
                    _waitHandle.Set();
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            // From the finalizer only Stop runs, because disposing is false there.
            Stop();

            if (disposing && Interlocked.CompareExchange(ref _disposed, 1 , 0) == 0)
            {
                _waitHandle.Set();
                _waitHandle.Close();
            }
        }

        private struct Work
        {
            public readonly SendOrPostCallback Callback;
            public readonly object Data;

            public Work(SendOrPostCallback callback, object data)
            {
                Callback = callback;
                Data = data;
            }
        }
    }
}
