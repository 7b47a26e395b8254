using System;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// A source of gaze samples (the eye tracker, or a gaze filter passing them on).
    /// </summary>
    public interface IGazeDataProvider
    {
        event EventHandler<GazeDataEventArgs> GazeDataReceived;
    }
}
