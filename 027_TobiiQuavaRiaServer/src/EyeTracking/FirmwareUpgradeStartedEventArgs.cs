/*
 * Event payload with no data; raising it only signals that a firmware upgrade has started.
 */
using System;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public class FirmwareUpgradeStartedEventArgs : EventArgs
    {
        public FirmwareUpgradeStartedEventArgs()
        {
        }
    }
}
