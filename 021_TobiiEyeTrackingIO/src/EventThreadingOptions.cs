namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// Options for threading behavior of an event.
    /// </summary>
    public enum EventThreadingOptions
    {
        /// <summary>
        ///  Fire an event using the thread from which it's called.
        /// </summary>
        /// <remarks>
        /// Using CallingThread means that the implementor of the event handler must be able to deal with
        /// being called from different threads and may need to do thread synchronization.
        /// </remarks>
        CallingThread,

        /// <summary>
        /// Fire an event on a background thread.
        /// </summary>
        BackgroundThread
        
    }
}
