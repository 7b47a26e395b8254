using System.Runtime.InteropServices;

namespace Tobii.QuavaRia.PlatformServices.Win32
{
    /// <summary>
    /// The kernel32.dll functions and constants the server uses.
    /// </summary>
    public static class Kernel32
    {
        /// <summary>
        /// The process is ended at shutdown without a retry dialog.
        /// </summary>
        public const uint SHUTDOWN_NORETRY = 0x00000001;

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetProcessShutdownParameters(uint dwLevel, uint dwFlags);

        [DllImport("kernel32.dll")]
        public static extern int GetUserDefaultLCID();
    }
}
