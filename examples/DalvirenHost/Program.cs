using System;
using System.Runtime.InteropServices;
using Tobii.QuavaRia.DalvirenAdapter;

namespace DalvirenHost
{
    /// <summary>
    /// Does a native host's part for the adapter: calls its entry points in the host's order, with
    /// the host's data in native memory, and prints each return code and value.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The host's region record, laid out as the adapter reads ControlData.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct ControlData
        {
            public int X;
            public int Y;
            public int Width;
            public int Height;
            public IntPtr WindowHandle;
        }

        [STAThread]
        private static void Main()
        {
            Print("Initialize", EntryPoint.Initialize(), null);

            var regions = new[]
            {
                new ControlData { X = 0, Y = 0, Width = 200, Height = 100 },
                new ControlData { X = 300, Y = 0, Width = 200, Height = 100 }
            };
            var size = Marshal.SizeOf(typeof(ControlData));
            var controls = Marshal.AllocHGlobal(size * regions.Length);
            for (int i = 0; i < regions.Length; i++)
            {
                Marshal.StructureToPtr(regions[i], controls + i * size, false);
            }
            Print("SetControls", EntryPoint.SetControls(ControlDataType.ControlData, controls, regions.Length), null);
            Marshal.FreeHGlobal(controls);

            var flag = Marshal.AllocHGlobal(1);
            Marshal.WriteByte(flag, 0);
            Print("GetPaused", EntryPoint.GetPaused(flag), Marshal.ReadByte(flag));
            var paused = Marshal.ReadByte(flag) != 0;
            Print("SetPaused(" + paused + ")", EntryPoint.SetPaused(paused), null);

            IntPtr names;
            Print("GetUserProfileNames", EntryPoint.GetUserProfileNames(out names), "\"" + Marshal.PtrToStringAuto(names) + "\"");
            Marshal.FreeHGlobal(names);

            Marshal.WriteByte(flag, 0);
            Print("IsConnected", EntryPoint.IsConnected(flag), Marshal.ReadByte(flag));
            Marshal.FreeHGlobal(flag);

            Print("Terminate", EntryPoint.Terminate(), null);
        }

        private static void Print(string call, ReturnCode code, object value)
        {
            Console.WriteLine("{0}: {1} ({2:D}){3}", call, code, code, value == null ? string.Empty : " " + value);
        }
    }
}
