namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// A clock that provides the current time.
    /// </summary>
    public interface IClock
    {
        /// <summary>
        /// Gets the current time.
        /// </summary>
        long Time { get; }

        /// <summary>
        /// Gets the number of ticks the clock makes per second.
        /// </summary>
        long Resolution { get; }
    }
}
