/*
 * Contract that reports whether firmware can be upgraded and whether an upgrade is running. It
 * raises events when an upgrade starts, progresses and ends.
 */
namespace Tobii.QuavaRia.Server.EyeTracking
{
    using System;

    public interface IFirmwareUpgrade
    {
        event EventHandler<FirmwareUpgradeStartedEventArgs> FirmwareUpgradeStarted;

        event EventHandler<FirmwareUpgradeProgressEventArgs> FirmwareUpgradeProgress;

        event EventHandler<FirmwareUpgradeEndedEventArgs> FirmwareUpgradeEnded;

        bool CanUpgradeFirmware { get; }

        bool IsFirmwareUpgradeInProgress { get; }
    }
}
