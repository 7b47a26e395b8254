using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The connected eye tracker changed.
    /// </summary>
    public class EyeTrackerInformationChangedEventArgs : EventArgs
    {
        public EyeTrackerInformationChangedEventArgs(string serialNumber, string firmwareVersion)
        {
            SerialNumber = serialNumber;
            FirmwareVersion = firmwareVersion;
        }

        public string SerialNumber { get; private set; }
        public string FirmwareVersion { get; private set; }
    }
}
