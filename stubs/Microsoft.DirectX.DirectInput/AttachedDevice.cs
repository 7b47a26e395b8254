// Part of the stand-in for Managed DirectX DirectInput: the state of one game controller attached to
// the stand-in (DirectInput's driver side), shared by every Device opened on it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.DirectX.DirectInput
{
    public sealed class AttachedDevice
    {
        private readonly byte[] _buttons;

        private readonly List<WaitHandle> _notifications = new List<WaitHandle>();

        internal AttachedDevice(DeviceInstance instance, int numberOfButtons)
        {
            DeviceInformation = instance;
            _buttons = new byte[numberOfButtons];
        }

        public DeviceInstance DeviceInformation { get; private set; }

        internal bool IsLost { get; private set; }

        internal int NumberOfButtons
        {
            get { return _buttons.Length; }
        }

        /// <summary>
        /// Presses or releases a button (DirectInput reports a pressed button with the high bit, 0x80)
        /// and signals the devices waiting for a state change.
        /// </summary>
        public void SetButton(int index, bool pressed)
        {
            lock (_buttons)
            {
                _buttons[index] = pressed ? (byte)0x80 : (byte)0;
            }

            Signal();
        }

        internal byte[] GetButtons()
        {
            lock (_buttons)
            {
                return (byte[])_buttons.Clone();
            }
        }

        internal void AddNotification(WaitHandle handle)
        {
            lock (_notifications)
            {
                _notifications.Add(handle);
            }
        }

        internal void RemoveNotification(WaitHandle handle)
        {
            lock (_notifications)
            {
                _notifications.Remove(handle);
            }
        }

        internal void Lose()
        {
            IsLost = true;
            Signal();
        }

        private void Signal()
        {
            lock (_notifications)
            {
                foreach (var handle in _notifications)
                {
                    var waitHandle = handle as EventWaitHandle;
                    if (waitHandle != null)
                    {
                        waitHandle.Set();
                    }
                }
            }
        }
    }
}
