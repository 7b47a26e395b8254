using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// An implementation of IClock.
    /// </summary>
    public class Clock : IClock
    {
        /// <summary>
        /// Every clock query is delegated to this wrapper.
        /// </summary>
        private readonly ClockWrapper _clockWrapper;

        /// <summary>
        /// Initializes a new instance of Clock.
        /// </summary>
        public Clock()
        {
            _clockWrapper = new ClockWrapper();
        }

        /// <summary>
        /// Wraps an external clock so that synchronization uses its time and resolution instead of
        /// the default clock.
        /// </summary>
        public Clock(IClock externalClock)
        {
            _clockWrapper = new ClockWrapper(externalClock);
        }

        /// <summary>
        /// Exposes the wrapper to code inside the library that needs the native clock object.
        /// </summary>
        internal ClockWrapper InternalClock
        {
            get { return _clockWrapper; }
        }

        #region IClock Members

        /// <summary>
        /// Retrieves the current time (in microseconds) corresponding to this clock.
        /// </summary>
        /// <returns>The current time (microseconds).</returns>
        public long Time
        {
            get { return _clockWrapper.GetTime(); }
        }

        /// <summary>
        /// Gets the number of ticks the underlying clock makes per second.
        /// </summary>
        public long Resolution
        {
            get { return _clockWrapper.GetResolution(); }
        }

        #endregion
    }
}
