using System;
using System.Windows.Threading;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// Raises Refreshed at every interval on the dispatcher of the thread that created it.
    /// </summary>
    public class DispatcherTimerRefreshPump : DisposableBase, IRefreshPump
    {
        private readonly DispatcherTimer _timer;

        public DispatcherTimerRefreshPump(TimeSpan interval)
        {
            _timer = new DispatcherTimer { Interval = interval };
            _timer.Tick += TimerOnTick;
        }

        public event EventHandler<RefreshedEventArgs> Refreshed;

        public event EventHandler<StartedEventArgs> Started;

        public event EventHandler<StoppedEventArgs> Stopped;

        public TimeSpan Interval
        {
            get { return _timer.Interval; }
            set { _timer.Interval = value; }
        }

        public void StartPumping()
        {
            if (_timer.IsEnabled)
            {
                return;
            }

            _timer.Start();
            Started.Raise(this, new StartedEventArgs());
        }

        public void StopPumping()
        {
            if (!_timer.IsEnabled)
            {
                return;
            }

            _timer.Stop();
            Stopped.Raise(this, new StoppedEventArgs());
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _timer.Stop();
                _timer.Tick -= TimerOnTick;
            }
        }

        private void TimerOnTick(object sender, EventArgs e)
        {
            Refreshed.Raise(this, new RefreshedEventArgs());
        }
    }
}
