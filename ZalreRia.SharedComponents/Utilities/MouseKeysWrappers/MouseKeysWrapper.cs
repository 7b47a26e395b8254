using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace ZalreRia.SharedComponents.Utilities.MouseKeysWrappers
{
    /// <summary>
    /// Reads and sets Windows' Mouse Keys settings (SystemParametersInfo with MOUSEKEYS).
    /// </summary>
    public class MouseKeysWrapper
    {
        private const uint SpiGetMouseKeys = 0x0036;
        private const uint SpiSetMouseKeys = 0x0037;
        private const uint SpifSendChange = 0x02;
        private const uint MkfMouseKeysOn = 0x01;
        private const uint MkfAvailable = 0x02;
        private const uint MkfReplaceNumbers = 0x80;

        public MouseKeysSettings GetSettings()
        {
            var mouseKeys = new MOUSEKEYS { cbSize = (uint)Marshal.SizeOf(typeof(MOUSEKEYS)) };
            if (!SystemParametersInfo(SpiGetMouseKeys, mouseKeys.cbSize, ref mouseKeys, 0))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return new MouseKeysSettings
                {
                    IsMouseKeysOn = (mouseKeys.dwFlags & MkfMouseKeysOn) != 0,
                    IsAvailable = (mouseKeys.dwFlags & MkfAvailable) != 0,
                    IsReplaceNumbers = (mouseKeys.dwFlags & MkfReplaceNumbers) != 0,
                    MaxSpeed = (int)mouseKeys.iMaxSpeed,
                    TimeToMaxSpeed = (int)mouseKeys.iTimeToMaxSpeed,
                    CtrlSpeed = (int)mouseKeys.iCtrlSpeed,
                    OtherFlags = mouseKeys.dwFlags & ~(MkfMouseKeysOn | MkfAvailable | MkfReplaceNumbers)
                };
        }

        public void SetSettings(MouseKeysSettings settings)
        {
            var mouseKeys = new MOUSEKEYS
                {
                    cbSize = (uint)Marshal.SizeOf(typeof(MOUSEKEYS)),
                    dwFlags = settings.OtherFlags
                        | (settings.IsMouseKeysOn ? MkfMouseKeysOn : 0)
                        | (settings.IsAvailable ? MkfAvailable : 0)
                        | (settings.IsReplaceNumbers ? MkfReplaceNumbers : 0),
                    iMaxSpeed = (uint)settings.MaxSpeed,
                    iTimeToMaxSpeed = (uint)settings.TimeToMaxSpeed,
                    iCtrlSpeed = (uint)settings.CtrlSpeed
                };
            if (!SystemParametersInfo(SpiSetMouseKeys, mouseKeys.cbSize, ref mouseKeys, SpifSendChange))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MOUSEKEYS
        {
            public uint cbSize;
            public uint dwFlags;
            public uint iMaxSpeed;
            public uint iTimeToMaxSpeed;
            public uint iCtrlSpeed;
            public uint dwReserved1;
            public uint dwReserved2;
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, ref MOUSEKEYS pvParam, uint fWinIni);
    }
}
