// Stands in for the native tetio library: its main loop, the thread on which it delivers
// responses, data and browser events.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace Tobii.EyeTracker.StandIn
{
    internal sealed class MainLoop
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private volatile bool _quit;

        public void Post(Action action)
        {
            if (!_queue.IsAddingCompleted)
            {
                _queue.Add(action);
            }
        }

        public void Run()
        {
            _quit = false;
            while (!_quit)
            {
                var action = _queue.Take();
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // A callback that throws must not end the loop, as it would not in the
                    // native library.
                    Trace.WriteLine("Eye tracker main loop callback failed: " + e);
                }
            }
        }

        public void Quit()
        {
            _quit = true;
            _queue.Add(() => { });
        }
    }
}
