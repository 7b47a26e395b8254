using System;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public class RawGazeDataEventArgs : EventArgs
    {
        /// <summary>
        /// Raw gaze data item that contains position and imager data for both eyes.
        /// </summary>
        public RawGazeDataItem DataItem { get; private set; }

        public RawGazeDataEventArgs(RawGazeDataItem dataItem)
        {
            DataItem = dataItem;
        }
    }
}
