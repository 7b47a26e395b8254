// Stands in for the network the eye trackers are found on. It starts with one tracker on this
// machine, port 4455, whose user looks where the mouse pointer is, or, when the environment
// variable EYETRACKER_GAZE_FILE names a file, at the gaze read from that file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Tobii.EyeTracker.StandIn
{
    public static class TrackerNetwork
    {
        private static readonly List<StandInTracker> _trackers = new List<StandInTracker>();

        static TrackerNetwork()
        {
            var gazeFile = Environment.GetEnvironmentVariable("EYETRACKER_GAZE_FILE");
            var source = string.IsNullOrEmpty(gazeFile) ? (IGazeSource)new MouseGazeSource() : new FileGazeSource(gazeFile);
            _trackers.Add(new StandInTracker("STANDIN-000001", "localhost", 4455, source));
        }

        internal static event Action<StandInTracker, bool> Changed;

        public static IList<StandInTracker> Trackers
        {
            get
            {
                lock (_trackers)
                {
                    return _trackers.ToList();
                }
            }
        }

        public static void Plug(StandInTracker tracker)
        {
            lock (_trackers)
            {
                _trackers.Add(tracker);
            }
            var changed = Changed;
            if (changed != null)
            {
                changed(tracker, true);
            }
        }

        /// <summary>
        /// Takes the tracker off the network: its connections are lost.
        /// </summary>
        public static void Unplug(StandInTracker tracker)
        {
            lock (_trackers)
            {
                if (!_trackers.Remove(tracker))
                {
                    return;
                }
            }
            tracker.LoseConnections();
            var changed = Changed;
            if (changed != null)
            {
                changed(tracker, false);
            }
        }

        internal static StandInTracker Find(string address, uint port)
        {
            return Trackers.FirstOrDefault(t => t.Port == port && IsAddressOf(t, address));
        }

        private static bool IsAddressOf(StandInTracker tracker, string address)
        {
            if (string.Equals(tracker.Address, address, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            IPAddress ip;
            if (!IPAddress.TryParse(address, out ip))
            {
                return false;
            }
            try
            {
                return Dns.GetHostAddresses(tracker.Address).Contains(ip);
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
        }
    }
}
