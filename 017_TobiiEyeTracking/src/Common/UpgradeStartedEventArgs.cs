using System;

namespace Tobii.EyeTracking.Common
{
    /// <summary>
    /// The data of the event that a firmware upgrade has started
    /// </summary>
    public class UpgradeStartedEventArgs : EventArgs
    {
        public UpgradeStartedEventArgs(string eyeTrackerSerial, string firmwareFilePath)
        {
            EyeTrackerSerial = eyeTrackerSerial;
            FirmwareFilePath = firmwareFilePath;
        }

        public string EyeTrackerSerial { get; private set; }

        public string FirmwareFilePath { get; private set; }
    }
}
