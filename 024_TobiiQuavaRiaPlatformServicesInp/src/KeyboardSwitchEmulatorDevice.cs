using System;
using System.Linq;
using System.Runtime.InteropServices;
using Tobii.QuavaRia.PlatformServices.Win32;

namespace Tobii.QuavaRia.PlatformServices.Input
{
    /// <summary>
    /// Reads a switch through a keyboard switch emulator, which reports the switch as keys: the key
    /// mapped to <see cref="SwitchState.Active"/> goes down and up with the switch (forwarded as
    /// button 0), the key mapped to <see cref="SwitchState.Connected"/>, held while a switch is
    /// plugged in, carries no press. The emulator's keys are kept from other applications.
    /// </summary>
    public sealed class KeyboardSwitchEmulatorDevice : LowLevelHookDevice
    {
        private readonly KeyboardSwitchEmulatorMapping[] _mappings;

        public KeyboardSwitchEmulatorDevice(InputDeviceInfo deviceInfo, KeyboardSwitchEmulatorMapping[] mappings)
            : base(deviceInfo, User32.WH_KEYBOARD_LL)
        {
            if (mappings == null)
            {
                throw new ArgumentNullException("mappings");
            }

            this._mappings = mappings;
        }

        protected override bool OnHookEvent(int message, IntPtr lParam)
        {
            var hookStruct = (User32.KbHookStruct)Marshal.PtrToStructure(lParam, typeof(User32.KbHookStruct));
            var mapping = this._mappings.FirstOrDefault(m => (int)m.Key == hookStruct.vkCode);
            if (mapping == null)
            {
                return false;
            }

            bool down = message == User32.WM_KEYDOWN || message == User32.WM_SYSKEYDOWN;
            DateTime now = DateTime.UtcNow;
            this.LastActivityTime = now;
            if (mapping.State == SwitchState.Connected)
            {
                // The connection key carries no press.
                return true;
            }

            this.LastSignificantActivityTime = now;
            long timeStamp = GetEventTimeStamp(now);
            this._syncContext.Post(state => this.ForwardInput(down ? InputDeviceEvent.ButtonDown : InputDeviceEvent.ButtonUp, 0, 0, -1, -1, timeStamp), null);
            return true;
        }
    }
}
