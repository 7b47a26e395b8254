using System;
using System.Diagnostics;
using ZalreRia.SharedComponents.Logging;

namespace ZalreRia.ReLaunch
{
    /// <summary>
    /// Starts the running program again, with the given arguments, after it ran into a problem;
    /// the caller then ends the current process, and the new copy starts as it exits, once a
    /// single-instance program has released its instance.
    /// </summary>
    public static class ReLaunchHelper
    {
        public static void ReLaunch(string message, string arguments = null)
        {
            Log.Warn(message);
            var executable = Process.GetCurrentProcess().MainModule.FileName;
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
                Process.Start(new ProcessStartInfo(executable, arguments ?? string.Empty) { UseShellExecute = false });
        }
    }
}
