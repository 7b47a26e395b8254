using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The server gained or lost its eye tracker.
    /// </summary>
    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionStateChangedEventArgs(bool isConnectedToEyeTracker)
        {
            IsConnectedToEyeTracker = isConnectedToEyeTracker;
        }

        public bool IsConnectedToEyeTracker { get; private set; }
    }
}
