using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Tobii.QuavaRia.PlatformServices.Input
{
    /// <summary>
    /// Provides access to mouse input data: moves and the buttons, by their virtual key codes
    /// (Keys.LButton, Keys.RButton, ...), through the low-level mouse hook.
    /// </summary>
    public sealed class MouseDevice : LowLevelHookDevice
    {
        private const int WH_MOUSE_LL = 14;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_RBUTTONUP = 0x0205;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_MBUTTONUP = 0x0208;
        private const int WM_XBUTTONDOWN = 0x020B;
        private const int WM_XBUTTONUP = 0x020C;
        private const int LLMHF_INJECTED = 0x01;

        public MouseDevice(InputDeviceInfo deviceInfo)
            : base(deviceInfo, WH_MOUSE_LL)
        {
        }

        protected override bool OnHookEvent(int message, IntPtr lParam)
        {
            var hookStruct = (MsLlHookStruct)Marshal.PtrToStructure(lParam, typeof(MsLlHookStruct));
            DateTime now = DateTime.UtcNow;
            if ((hookStruct.flags & LLMHF_INJECTED) == 0)
            {
                this.LastActivityTime = now;
            }

            long timeStamp = GetEventTimeStamp(now);
            int x = hookStruct.x;
            int y = hookStruct.y;

            if (message == WM_MOUSEMOVE)
            {
                this.ForwardRawInput(new InputDeviceEventArgs(this.DeviceInfo, InputDeviceEvent.Move, 0, 0, x, y));
                return false;
            }

            Keys button;
            InputDeviceEvent trigger;
            if (!ButtonOf(message, hookStruct.mouseData >> 16, out button, out trigger))
            {
                return false;
            }

            if ((hookStruct.flags & LLMHF_INJECTED) == 0)
            {
                this.LastSignificantActivityTime = now;
            }

            InputClickInfo? info = this.DeviceConfig.SupportedInputClickInfoFrom((int)button, (int)Control.ModifierKeys);
            if (info == null)
            {
                return false;
            }

            this._syncContext.Post(state => this.ForwardInput(trigger, info.Value.KeyCode, info.Value.Modifiers, x, y, timeStamp), null);
            return info.Value.TryConsumeClick;
        }

        private static bool ButtonOf(int message, int xButton, out Keys button, out InputDeviceEvent trigger)
        {
            trigger = InputDeviceEvent.ButtonDown;
            switch (message)
            {
                case WM_LBUTTONUP:
                    trigger = InputDeviceEvent.ButtonUp;
                    goto case WM_LBUTTONDOWN;
                case WM_LBUTTONDOWN:
                    button = Keys.LButton;
                    return true;
                case WM_RBUTTONUP:
                    trigger = InputDeviceEvent.ButtonUp;
                    goto case WM_RBUTTONDOWN;
                case WM_RBUTTONDOWN:
                    button = Keys.RButton;
                    return true;
                case WM_MBUTTONUP:
                    trigger = InputDeviceEvent.ButtonUp;
                    goto case WM_MBUTTONDOWN;
                case WM_MBUTTONDOWN:
                    button = Keys.MButton;
                    return true;
                case WM_XBUTTONUP:
                    trigger = InputDeviceEvent.ButtonUp;
                    goto case WM_XBUTTONDOWN;
                case WM_XBUTTONDOWN:
                    button = xButton == 1 ? Keys.XButton1 : Keys.XButton2;
                    return true;
                default:
                    button = Keys.None;
                    return false;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MsLlHookStruct
        {
            public int x;
            public int y;
            public int mouseData;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }
    }
}
