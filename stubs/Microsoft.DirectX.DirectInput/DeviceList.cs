// Stands in for Managed DirectX DirectInput's DeviceList, the non-generic collection Manager.GetDevices returns.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.DirectX.DirectInput
{
    public class DeviceList : IEnumerable
    {
        private readonly List<DeviceInstance> _devices;

        internal DeviceList(IEnumerable<DeviceInstance> devices)
        {
            _devices = new List<DeviceInstance>(devices);
        }

        public IEnumerator GetEnumerator()
        {
            return _devices.GetEnumerator();
        }
    }
}
