using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// A firmware upgrade ended.
    /// </summary>
    public class FirmwareUpgradeEndedEventArgs : EventArgs
    {
        public FirmwareUpgradeEndedEventArgs(FirmwareUpgradeResult exitCode)
        {
            ExitCode = exitCode;
        }

        public FirmwareUpgradeResult ExitCode { get; private set; }
    }
}
