using System;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// Tells whether the eyes are now tracked steadily.
    /// </summary>
    public class StableEyeTrackingChangedEventArgs : EventArgs
    {
        public StableEyeTrackingChangedEventArgs(bool hasStableEyeTracking)
        {
            HasStableEyeTracking = hasStableEyeTracking;
        }

        public bool HasStableEyeTracking { get; private set; }
    }
}
