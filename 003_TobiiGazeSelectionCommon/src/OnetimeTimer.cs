/*
 * Fires a single Elapsed event per start. The WPF DispatcherTimer ticks on the dispatcher of the
 * thread that creates it, and the tick handler stops it before raising Elapsed, so each firing
 * needs another StartTimer call.
 */
using System;
using System.Windows.Threading;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Common
{
    public class OnetimeTimer : DisposableBase, IOnetimeTimer
    {
        private readonly DispatcherTimer _timer;

        public OnetimeTimer()
        {
            // The interval is one second until IntervalInMilliseconds is set.
            _timer = new DispatcherTimer
                         {
                             Interval = TimeSpan.FromMilliseconds(1000)
                         };

            _timer.Tick += TickHandler;
        }

        public event EventHandler<ElapsedEventArgs> Elapsed;

        public double IntervalInMilliseconds
        {
            get { return _timer.Interval.TotalMilliseconds; }
            set { _timer.Interval = TimeSpan.FromMilliseconds(value); }
        }

        public void StartTimer()
        {
            _timer.Start();
        }

        public void StopTimer()
        {
            _timer.Stop();
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _timer.Stop();
                // Stopping and detaching keep the timer from calling back into this instance after
                // disposal.
                _timer.Tick -= TickHandler;
            }
        }

        private void TickHandler(object sender, EventArgs e)
        {
            _timer.Stop();
            OnElapsed(new ElapsedEventArgs());
        }

        private void OnElapsed(ElapsedEventArgs e)
        {
            EventHandler<ElapsedEventArgs> handler = Elapsed;
            if (handler != null) handler(this, e);
        }
    }
}
