using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The connection to the server failed.
    /// </summary>
    public class CommunicationFaultedEventArgs : EventArgs
    {
        public CommunicationFaultedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
