// Stands in for the native tetio library: where a networked eye tracker is reached.
namespace Tobii.EyeTracker.StandIn
{
    internal sealed class FactoryInfo
    {
        public FactoryInfo(string address, uint port, uint synchronizationPort)
        {
            Address = address;
            Port = port;
            SynchronizationPort = synchronizationPort;
        }

        public string Address { get; private set; }

        public uint Port { get; private set; }

        public uint SynchronizationPort { get; private set; }

        public override string ToString()
        {
            return string.Format("tet-tcp://{0}:{1}", Address, Port);
        }
    }
}
