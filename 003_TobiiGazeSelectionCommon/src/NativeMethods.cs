using System;
using System.Runtime.InteropServices;
using System.Text;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// The Win32 and shell calls of this assembly.
    /// </summary>
    internal static class NativeMethods
    {
        public const int GWL_STYLE = -16;
        public const int GWL_EXSTYLE = -20;
        public const int WS_VISIBLE = 0x10000000;
        public const int WS_EX_TRANSPARENT = 0x00000020;
        public const int WS_EX_TOOLWINDOW = 0x00000080;
        public const int WS_EX_NOACTIVATE = 0x08000000;

        public const uint SWP_NOSIZE = 0x0001;
        public const uint SWP_NOMOVE = 0x0002;
        public const uint SWP_NOACTIVATE = 0x0010;

        public const uint INPUT_KEYBOARD = 1;
        public const uint KEYEVENTF_EXTENDEDKEY = 0x0001;
        public const uint KEYEVENTF_KEYUP = 0x0002;
        public const uint KEYEVENTF_UNICODE = 0x0004;
        public const uint KEYEVENTF_SCANCODE = 0x0008;

        public const uint MAPVK_VK_TO_VSC = 0;
        public const uint MAPVK_VK_TO_CHAR = 2;

        public delegate bool EnumWindowsProc(IntPtr hwnd, IntPtr lParam);

        public delegate bool MonitorEnumProc(IntPtr monitor, IntPtr hdcMonitor, ref RECT lprcMonitor, IntPtr data);

        [Flags]
        public enum SWP : uint
        {
            SWP_NOSIZE = 0x0001,
            SWP_NOMOVE = 0x0002,
            SWP_NOACTIVATE = 0x0010
        }

        public enum GetWindowCmd : uint
        {
            GW_OWNER = 4
        }

        public enum DwmWindowAttribute
        {
            DWMWA_EXCLUDED_FROM_PEEK = 12
        }

        public enum HANFLES
        {
            CURSOR_SHOWING = 0x00000001
        }

        public enum TernaryRasterOperations : uint
        {
            SRCCOPY = 0x00CC0020,
            SRCINVERT = 0x00660046
        }

        public enum HRESULT
        {
            S_OK = 0
        }

        public enum MONITOR_APP_VISIBILITY
        {
            MAV_UNKNOWN = 0,
            MAV_NO_APP_VISIBLE = 1,
            MAV_APP_VISIBLE = 2
        }

        [ComImport]
        [Guid("2246EA2D-CAEA-4444-A3C4-6DE827E44313")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IAppVisibility
        {
            [PreserveSig]
            HRESULT GetAppVisibilityOnMonitor(IntPtr monitor, out MONITOR_APP_VISIBILITY mode);

            [PreserveSig]
            HRESULT IsLauncherVisible([MarshalAs(UnmanagedType.Bool)] out bool visible);

            [PreserveSig]
            HRESULT Advise(IAppVisibilityEvents callback, out int cookie);

            [PreserveSig]
            HRESULT Unadvise(int cookie);
        }

        [ComImport]
        [Guid("6584CE6B-7D82-49C2-89C9-C6BC02BA8C38")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IAppVisibilityEvents
        {
            [PreserveSig]
            HRESULT AppVisibilityOnMonitorChanged(IntPtr monitorHandle, MONITOR_APP_VISIBILITY previousMode, MONITOR_APP_VISIBILITY currentMode);

            [PreserveSig]
            HRESULT LauncherVisibilityChange([MarshalAs(UnmanagedType.Bool)] bool currentVisibleState);
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(PixelPoint point)
            {
                X = point.X;
                Y = point.Y;
            }

            public static implicit operator PixelPoint(POINT point)
            {
                return new PixelPoint(point.X, point.Y);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CURSORINFO
        {
            public int cbSize;
            public int flags;
            public IntPtr hCursor;
            public POINT ptScreenPos;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ICONINFO
        {
            [MarshalAs(UnmanagedType.Bool)]
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        /// <summary>
        /// An INPUT of type keyboard, the size of the INPUT union.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct KEYBOARD_INPUT
        {
            public uint type;
            private KEYBDINPUT _keyboardInput;

            public ushort scanCode
            {
                get { return _keyboardInput.wScan; }
                set { _keyboardInput.wScan = value; }
            }

            public uint flags
            {
                get { return _keyboardInput.dwFlags; }
                set { _keyboardInput.dwFlags = value; }
            }

            [StructLayout(LayoutKind.Sequential)]
            private struct KEYBDINPUT
            {
                public ushort wVk;
                public ushort wScan;
                public uint dwFlags;
                public uint time;
                public IntPtr dwExtraInfo;
                // MOUSEINPUT, the largest member of the union, is 8 bytes longer.
                public uint padding1;
                public uint padding2;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DEVMODEW
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public ushort dmSpecVersion;
            public ushort dmDriverVersion;
            public ushort dmSize;
            public ushort dmDriverExtra;
            public uint dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public uint dmDisplayOrientation;
            public uint dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public ushort dmLogPixels;
            public uint dmBitsPerPel;
            public uint dmPelsWidth;
            public uint dmPelsHeight;
            public uint dmDisplayFlags;
            public uint dmDisplayFrequency;
            public uint dmICMMethod;
            public uint dmICMIntent;
            public uint dmMediaType;
            public uint dmDitherType;
            public uint dmReserved1;
            public uint dmReserved2;
            public uint dmPanningWidth;
            public uint dmPanningHeight;

            /// <summary>
            /// EnumDisplaySettings wants dmSize filled in.
            /// </summary>
            public DEVMODEW()
            {
                this = default(DEVMODEW);
                dmSize = (ushort)Marshal.SizeOf(typeof(DEVMODEW));
            }
        }

        public static bool Failed(this HRESULT result)
        {
            return (int)result < 0;
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int EnumWindows(EnumWindowsProc callback, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongW", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongW", SetLastError = true)]
        public static extern int SetWindowLong(IntPtr hwnd, int index, int newLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongW", SetLastError = true)]
        public static extern IntPtr SetWindowLong(IntPtr hwnd, int index, IntPtr newLong);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int cx, int cy, uint flags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int cx, int cy, SWP flags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowRect(IntPtr hwnd, out RECT rect);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hwnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetClassNameW(IntPtr hwnd, StringBuilder className, int maxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetWindowTextW(IntPtr hwnd, StringBuilder text, int maxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetWindowTextLengthW(IntPtr hwnd);

        [DllImport("user32.dll")]
        public static extern IntPtr WindowFromPoint(POINT point);

        [DllImport("user32.dll")]
        public static extern IntPtr GetParent(IntPtr hwnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(IntPtr hwnd, GetWindowCmd cmd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr clip, MonitorEnumProc callback, IntPtr data);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool GetMonitorInfo(IntPtr monitor, [In, Out] MONITORINFO info);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool EnumDisplaySettingsW(string deviceName, int modeNum, ref DEVMODEW devMode);

        [DllImport("user32.dll")]
        public static extern short GetKeyState(int virtualKey);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern short VkKeyScanExW(char character, IntPtr keyboardLayout);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern uint MapVirtualKeyExW(uint code, uint mapType, IntPtr keyboardLayout);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint SendInput(uint numberOfInputs, KEYBOARD_INPUT[] inputs, int structSize);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT point);

        [DllImport("user32.dll")]
        public static extern bool GetCursorInfo(ref CURSORINFO cursorInfo);

        [DllImport("user32.dll")]
        public static extern IntPtr CopyIcon(IntPtr icon);

        [DllImport("user32.dll")]
        public static extern bool GetIconInfo(IntPtr icon, ref ICONINFO iconInfo);

        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr icon);

        [DllImport("user32.dll")]
        public static extern bool SetSystemCursor(IntPtr cursor, uint id);

        [DllImport("user32.dll")]
        public static extern bool SystemParametersInfo(uint action, uint param, IntPtr vParam, uint winIni);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr gdiObject);

        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(IntPtr hdc, int x, int y, int width, int height, IntPtr hdcSource, int xSource, int ySource, TernaryRasterOperations rop);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr gdiObject);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("dwmapi.dll", PreserveSig = false)]
        public static extern bool DwmIsCompositionEnabled();

        [DllImport("dwmapi.dll")]
        public static extern int DwmSetWindowAttribute(IntPtr hwnd, DwmWindowAttribute attribute, IntPtr value, int size);

        [DllImport("uxtheme.dll", EntryPoint = "#96")]
        public static extern uint GetImmersiveColorTypeFromName(IntPtr name);

        [DllImport("uxtheme.dll", EntryPoint = "#95")]
        public static extern uint GetImmersiveColorFromColorSetEx(uint colorSet, uint colorType, bool ignoreHighContrast, uint highContrastCacheMode);

        [DllImport("uxtheme.dll", EntryPoint = "#98")]
        public static extern int GetImmersiveUserColorSetPreference(bool forceCheckRegistry, bool skipCheckOnFail);
    }
}
