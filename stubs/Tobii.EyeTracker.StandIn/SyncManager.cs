// Stands in for the native tetio library: the clock synchronization with a tracker, measured
// once against the tracker's clock when it is made.
namespace Tobii.EyeTracker.StandIn
{
    internal sealed class SyncManager
    {
        public SyncManager(Clock clock, FactoryInfo factory)
        {
            if (TrackerNetwork.Find(factory.Address, factory.Port) == null)
            {
                throw new TetioException(TetioException.TransportError, "No eye tracker answers at " + factory);
            }
            long before = clock.Time();
            long remote = Clock.MachineTime;
            long after = clock.Time();
            State = new SyncState((before + after) / 2, remote, after - before);
        }

        public SyncState State { get; private set; }
    }
}
