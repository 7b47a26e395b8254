using System;
using Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// Carries a gaze sample.
    /// </summary>
    public class GazeDataEventArgs : EventArgs
    {
        public GazeDataEventArgs(IGazeDataItem data)
        {
            Data = data;
        }

        public IGazeDataItem Data { get; private set; }
    }
}
