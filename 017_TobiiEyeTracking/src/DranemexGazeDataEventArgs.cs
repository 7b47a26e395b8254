using System;
using Tobii.EyeTracking.Common;

namespace Tobii.EyeTracking
{
    /// <summary>
    /// The data of a gaze data event
    /// </summary>
    public sealed class DranemexGazeDataEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data"> The gaze data </param>
        public DranemexGazeDataEventArgs(IDranemexGazeData data)
        {
            Data = data;
        }

        /// <summary>
        /// The gaze data
        /// </summary>
        public IDranemexGazeData Data { get; private set; }
    }
}
