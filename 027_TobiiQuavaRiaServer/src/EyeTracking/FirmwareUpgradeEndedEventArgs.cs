/*
 * Event payload carrying the FirmwareUpgradeResult given to the constructor, exposed read-only as
 * ExitCode.
 */
using System;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public class FirmwareUpgradeEndedEventArgs : EventArgs
    {
        public FirmwareUpgradeEndedEventArgs(FirmwareUpgradeResult exitCode)
        {
            ExitCode = exitCode;
        }

        public FirmwareUpgradeResult ExitCode  { get; private set; }
    }
}
