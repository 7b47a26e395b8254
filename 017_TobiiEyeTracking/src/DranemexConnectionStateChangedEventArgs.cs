using System;

namespace Tobii.EyeTracking
{
    /// <summary>
    /// A class that represent the data conotained in the connection state changed event
    /// </summary>
    public sealed class DranemexConnectionStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hostName"> The host name connected to </param>
        /// <param name="isConnected"> Whether it's connected </param>
        public DranemexConnectionStateChangedEventArgs(DranemexHostName hostName, bool isConnected)
        {
            HostName = hostName;
            IsConnected = isConnected;
        }

        /// <summary>
        /// The host name connected to 
        /// </summary>
        public DranemexHostName HostName { get; private set; }

        /// <summary>
        /// Wheter it's connected
        /// </summary>
        public bool IsConnected { get; private set; }
    }
}
