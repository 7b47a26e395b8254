using System;
using System.Windows.Threading;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// A dispatcher timer of the creating thread whose ticks carry the local time they happened at.
    /// </summary>
    public class TimestampedTimer : ITimestampedTimer
    {
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        public TimestampedTimer()
        {
            _timer.Tick += TimerOnTick;
        }

        public event EventHandler<TimerTickEventArgs> Elapsed;

        public TimeSpan Interval
        {
            get { return _timer.Interval; }
            set { _timer.Interval = value; }
        }

        public void StartTimer()
        {
            _timer.Start();
        }

        public void StopTimer()
        {
            _timer.Stop();
        }

        private void TimerOnTick(object sender, EventArgs e)
        {
            Elapsed.Raise(this, new TimerTickEventArgs(DateTime.Now));
        }
    }
}
