using Tobii.EyeTracking.IO;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// This class is used to guarantee callback order preservation when callbacks are
    /// emitted from more than one native function.
    /// 
    /// When realtime gaze data are used along with other native callbacks the callbacks may be emitted to the native queue
    /// on a different thread. By storing a reference to this RealtimeToken in the MainLoopQueue, the ordering of the native 
    /// callback events will be as expected.
    /// </summary>
    internal class RealTimeToken
    {
        /// <summary>
        /// Only its identity matters: the single instance gives every queued callback the same
        /// ordering key.
        /// </summary>
        private static readonly RealTimeToken _instance = new RealTimeToken();

        private RealTimeToken()
        {            
        }
        /// <summary>
        /// Gets the one and only instance.
        /// </summary>
        public static RealTimeToken Instance
        {
            get { return _instance; }
        }
    
    }
}
