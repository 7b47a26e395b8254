// Stands in for Managed DirectX DirectInput's Manager, the entry point that enumerates input devices.
// DirectInput and the game controllers behind it cannot be had here: the stand-in knows the devices
// attached to it through Attach (none unless a caller attaches one), and enumerates those.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.DirectX.DirectInput
{
    public static class Manager
    {
        private static readonly object Sync = new object();

        private static readonly List<AttachedDevice> AttachedDevices = new List<AttachedDevice>();

        public static DeviceList GetDevices(DeviceClass deviceClass, EnumDevicesFlags flags)
        {
            lock (Sync)
            {
                return new DeviceList(AttachedDevices
                    .Where(device => device.DeviceInformation.DeviceClass == deviceClass)
                    .Select(device => device.DeviceInformation));
            }
        }

        /// <summary>
        /// Attaches a device with the given number of buttons; its buttons are pressed through AttachedDevice.SetButton.
        /// </summary>
        public static AttachedDevice Attach(DeviceInstance instance, int numberOfButtons)
        {
            var device = new AttachedDevice(instance, numberOfButtons);
            lock (Sync)
            {
                AttachedDevices.Add(device);
            }

            return device;
        }

        public static void Detach(Guid instanceGuid)
        {
            lock (Sync)
            {
                foreach (var device in AttachedDevices.Where(d => d.DeviceInformation.InstanceGuid == instanceGuid).ToList())
                {
                    AttachedDevices.Remove(device);
                    device.Lose();
                }
            }
        }

        internal static AttachedDevice Find(Guid instanceGuid)
        {
            lock (Sync)
            {
                return AttachedDevices.FirstOrDefault(d => d.DeviceInformation.InstanceGuid == instanceGuid);
            }
        }
    }
}
