/*
 * A mutable record of name, model, PID, host and port, firmware version, service name and an
 * accessibility flag, whose setters do no checks.
 */
using Tobii.EyeTracking.Common;

namespace Tobii.EyeTracking.Extension.Gaze
{
    internal sealed class GazeInfo : IDranemexInfo
    {
        public string Name { get; set; }

        public string Model { get; set; }

        public string Pid { get; set; }

        public string HostName { get; set; }

        public int Port { get; set; }

        public string FirmwareVersion { get; set; }

        public string ServiceName { get; set; }

        public bool IsAccessible { get; set; }
    }
}
