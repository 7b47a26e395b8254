// Stands in for the native tetio library: an iterator over the keys of a device description.
using System.Collections.Generic;

namespace Tobii.EyeTracker.StandIn
{
    internal sealed class DeviceInfoIterator
    {
        private readonly IEnumerator<string> _keys;

        public DeviceInfoIterator(DeviceInfo info)
        {
            _keys = new List<string>(info.Properties.Keys).GetEnumerator();
        }

        public bool MoveNext()
        {
            return _keys.MoveNext();
        }

        public string Current
        {
            get { return _keys.Current; }
        }
    }
}
