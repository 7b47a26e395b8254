// Stands in for the native tetio library: the browser that reports the trackers on the network
// as they come and go.
using System;

namespace Tobii.EyeTracker.StandIn
{
    internal sealed class DeviceBrowser
    {
        public const uint Found = 0;
        public const uint Removed = 2;

        private readonly MainLoop _loop;
        private readonly Tetio.DeviceBrowserCallback _callback;
        private readonly IntPtr _userData;

        public DeviceBrowser(MainLoop loop, Tetio.DeviceBrowserCallback callback, IntPtr userData)
        {
            _loop = loop;
            _callback = callback;
            _userData = userData;
            TrackerNetwork.Changed += OnChanged;
            foreach (var tracker in TrackerNetwork.Trackers)
            {
                OnChanged(tracker, true);
            }
        }

        public void Destroy()
        {
            TrackerNetwork.Changed -= OnChanged;
        }

        private void OnChanged(StandInTracker tracker, bool isPlugged)
        {
            var info = new DeviceInfo(tracker);
            _loop.Post(() =>
            {
                var handle = Handles.New(info);
                try
                {
                    _callback(isPlugged ? Found : Removed, handle, _userData);
                }
                finally
                {
                    Handles.Free(handle);
                }
            });
        }
    }
}
