using System;

namespace ZalreRia.SharedComponents.Utilities
{
    public class TimerTickEventArgs : EventArgs
    {
        public TimerTickEventArgs(DateTime timestamp)
        {
            Timestamp = timestamp;
        }

        /// <summary>
        /// When the timer ticked.
        /// </summary>
        public DateTime Timestamp { get; private set; }
    }
}
