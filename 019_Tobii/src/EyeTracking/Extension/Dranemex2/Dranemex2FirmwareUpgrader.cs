namespace Tobii.EyeTracking.Extension.Dranemex2 {
    using System;
    using Tobii.EyeTracking.Common;

    /// <summary>
    /// Note that this is a placholder implementation to avoid BPEE to crash
    /// due to our dependency on having a firmware upgrader.
    /// </summary>
    public class Dranemex2FirmwareUpgrader : IDranemexFirmwareUpgrader {

        public event EventHandler<UpgradeStartedEventArgs> UpgradeStarted;

        public event EventHandler<UpgradeEndedEventArgs> UpgradeEnded;

        public event EventHandler<UpgradeProgressedEventArgs> UpgradeProgressed;

        public bool CanPerformUpgrade {
            get { return false; }
        }

        public bool IsUpgrading {
            get { return false; }
        }

        public void BeginUpgradeFromSerial(string serialNumber, string firmwareFilePath) {
            throw new InvalidOperationException("Cannot upgrade firmware through Dranemex2.");
        }

        public void Dispose() {
        }
    }
}
