using System;

namespace Tobii.GazeSelection.Common.EyeTracking
{
    /// <summary>
    /// Interface for an object providing external clients with Gaze Data
    /// updates.
    /// </summary>
    public interface IGazeDataProvider : IDisposable
    {
        event EventHandler<GazeDataChangedEventArgs> GazeDataChanged;
    }
}
