using System;
using System.Windows;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// One gaze sample: the gaze point on screen, the eyes' positions in the camera and their
    /// distances, the tracked eye, each eye's validity and the time (microseconds).
    /// </summary>
    public interface IGazeDataItem
    {
        UInt64 Timestamp { get; }
        Point ScreenGazePoint { get; }
        Point CameraLeftEye { get; }
        Point CameraRightEye { get; }
        double DistanceLeftEye { get; }
        double DistanceRightEye { get; }
        Eye TrackedEye { get; }
        EyeValidity ValidityLeftEye { get; }
        EyeValidity ValidityRightEye { get; }
    }
}
