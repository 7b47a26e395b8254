// Stands in for Managed DirectX DirectInput's Device: a game controller opened by its instance GUID.
// It reads the buttons of the controller attached to the stand-in Manager; opening a GUID that is not
// attached fails as DirectInput does, and a detached device reports InputLostException.
using System;
using System.Threading;

namespace Microsoft.DirectX.DirectInput
{
    public class Device : IDisposable
    {
        private readonly AttachedDevice _device;

        private WaitHandle _notification;

        private bool _acquired;

        private bool _dataFormatSet;

        public Device(Guid instanceGuid)
        {
            _device = Manager.Find(instanceGuid);
            if (_device == null)
            {
                throw new ArgumentException("No attached input device has the instance GUID " + instanceGuid + ".", "instanceGuid");
            }
        }

        public DeviceCaps Caps
        {
            get { return new DeviceCaps(_device.NumberOfButtons); }
        }

        public JoystickState CurrentJoystickState
        {
            get
            {
                CheckAcquired();
                return new JoystickState(_device.GetButtons());
            }
        }

        public void SetDataFormat(DeviceDataFormat format)
        {
            if (_acquired)
            {
                throw new InvalidOperationException("The data format cannot be set while the device is acquired.");
            }

            _dataFormatSet = true;
        }

        public void SetEventNotification(WaitHandle deviceEvent)
        {
            if (_acquired)
            {
                throw new InvalidOperationException("The event notification cannot be set while the device is acquired.");
            }

            if (_notification != null)
            {
                _device.RemoveNotification(_notification);
            }

            _notification = deviceEvent;
            if (_notification != null)
            {
                _device.AddNotification(_notification);
            }
        }

        public void Acquire()
        {
            if (!_dataFormatSet)
            {
                throw new InvalidOperationException("The data format must be set before the device is acquired.");
            }

            if (_device.IsLost)
            {
                throw new InputLostException();
            }

            _acquired = true;
        }

        public void Poll()
        {
            CheckAcquired();
        }

        public void Unacquire()
        {
            _acquired = false;
        }

        public void Dispose()
        {
            Unacquire();
            if (_notification != null)
            {
                _device.RemoveNotification(_notification);
                _notification = null;
            }
        }

        private void CheckAcquired()
        {
            if (_device.IsLost)
            {
                _acquired = false;
                throw new InputLostException();
            }

            if (!_acquired)
            {
                throw new InvalidOperationException("The device is not acquired.");
            }
        }
    }
}
