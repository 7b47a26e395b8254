using System;

namespace Tobii.EyeTracking.Common
{
    /// <summary>
    /// The data of the event that a firmware upgrade has ended
    /// </summary>
    public class UpgradeEndedEventArgs : EventArgs
    {
        public UpgradeEndedEventArgs(FirmwareUpgradeExitCode exitCode)
        {
            ExitCode = exitCode;
        }

        public FirmwareUpgradeExitCode ExitCode { get; private set; }
    }
}
