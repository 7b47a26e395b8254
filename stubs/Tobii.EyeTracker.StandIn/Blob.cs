// Stands in for the native tetio library: a block of bytes it hands out, such as an HMAC.
using System;
using System.Runtime.InteropServices;

namespace Tobii.EyeTracker.StandIn
{
    internal sealed class Blob
    {
        private GCHandle _pin;

        public Blob(byte[] data)
        {
            Data = data;
            _pin = GCHandle.Alloc(data, GCHandleType.Pinned);
        }

        public byte[] Data { get; private set; }

        public IntPtr Address
        {
            get { return _pin.AddrOfPinnedObject(); }
        }

        public void Release()
        {
            if (_pin.IsAllocated)
            {
                _pin.Free();
            }
        }
    }
}
