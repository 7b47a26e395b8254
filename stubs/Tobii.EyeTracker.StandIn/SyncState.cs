// Stands in for the native tetio library: the state of the clock synchronization with a tracker.
namespace Tobii.EyeTracker.StandIn
{
    internal sealed class SyncState
    {
        public const uint Synchronized = 2;

        public SyncState(long local, long remote, long roundtrip)
        {
            Local = local;
            Remote = remote;
            Roundtrip = roundtrip;
        }

        public long Local { get; private set; }

        public long Remote { get; private set; }

        public long Roundtrip { get; private set; }

        /// <summary>
        /// Remote time minus local time.
        /// </summary>
        public long Offset
        {
            get { return Remote - Local; }
        }
    }
}
