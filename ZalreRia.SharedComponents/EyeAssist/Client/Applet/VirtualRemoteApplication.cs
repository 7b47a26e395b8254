using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace ZalreRia.EyeAssist.Client.Applet
{
    /// <summary>
    /// The Virtual Remote applet, found through its registered application path.
    /// </summary>
    public class VirtualRemoteApplication
    {
        private const string AppPathKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\VirtualRemote.exe";

        private readonly string _arguments;

        public VirtualRemoteApplication(string arguments)
        {
            _arguments = arguments;
        }

        public bool IsInstalled
        {
            get
            {
                string path = ExecutablePath;
                return path != null && File.Exists(path);
            }
        }

        private static string ExecutablePath
        {
            get
            {
                using (var key = Registry.LocalMachine.OpenSubKey(AppPathKey))
                {
                    return key == null ? null : key.GetValue(null) as string;
                }
            }
        }

        /// <summary>
        /// Starts the applet; with bringToFront an already running copy is activated instead.
        /// </summary>
        public void Launch(bool bringToFront)
        {
            if (bringToFront)
            {
                var running = Process.GetProcessesByName("VirtualRemote");
                if (running.Length > 0)
                {
                    SetForegroundWindow(running[0].MainWindowHandle);
                    return;
                }
            }

            Process.Start(new ProcessStartInfo(ExecutablePath, _arguments ?? string.Empty) { UseShellExecute = true });
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
