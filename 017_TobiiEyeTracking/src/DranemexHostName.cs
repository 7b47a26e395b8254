using System;

namespace Tobii.EyeTracking
{
    /// <summary>
    /// The network address and port of an eye tracker
    /// </summary>
    public sealed class DranemexHostName
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="address"> Host name or IP address </param>
        /// <param name="port"> Port number </param>
        public DranemexHostName(string address, int port)
        {
            Address = address;
            Port = port;
        }

        /// <summary>
        /// Host name or IP address
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Port number
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// A copy of this host name
        /// </summary>
        public DranemexHostName Clone()
        {
            return new DranemexHostName(Address, Port);
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}", Address, Port);
        }
    }
}
