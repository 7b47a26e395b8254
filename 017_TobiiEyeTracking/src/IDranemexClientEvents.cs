using System;

namespace Tobii.EyeTracking
{
    /// <summary>
    /// The events of an eye tracker client
    /// </summary>
    public interface IDranemexClientEvents
    {
        event EventHandler<DranemexGazeDataEventArgs> GazeData;

        event EventHandler<EventArgs> TrackingStarted;

        event EventHandler<EventArgs> TrackingStopped;

        event EventHandler<DranemexConnectionStateChangedEventArgs> ConnectionStateChanged;

        event EventHandler<DranemexErrorEventArgs> Error;
    }
}
