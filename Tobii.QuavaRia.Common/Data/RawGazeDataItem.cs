using System;
using Tobii.QuavaRia.Common;
using System.Runtime.Serialization;
using System.Windows;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// Unfiltered gaze sample as sent to subscribed clients.
    /// </summary>
    [DataContract]
    public class RawGazeDataItem
    {
        public RawGazeDataItem(IGazeDataItem item)
        {
            Timestamp = item.Timestamp;
            ScreenGazePoint = item.ScreenGazePoint;
            CameraLeftEye = item.CameraLeftEye;
            CameraRightEye = item.CameraRightEye;
            DistanceLeftEye = item.DistanceLeftEye;
            DistanceRightEye = item.DistanceRightEye;
            TrackedEye = item.TrackedEye;
        }

        [DataMember] public UInt64 Timestamp { get; private set; }
        [DataMember] public Point ScreenGazePoint { get; private set; }
        [DataMember] public Point CameraLeftEye { get; private set; }
        [DataMember] public Point CameraRightEye { get; private set; }
        [DataMember] public double DistanceLeftEye { get; private set; }
        [DataMember] public double DistanceRightEye { get; private set; }
        [DataMember] public Eye TrackedEye { get; private set; }
    }
}
