/*
 * Reports whether an eye tracker is connected, with an event raised on changes.
 */
using System;

namespace Tobii.GazeSelection.Common.EyeTracking
{
    public interface IEyeTrackingDeviceStatusProvider
    {
        event EventHandler<EyeTrackerConnectedChangedEventArgs> EyeTrackerConnectedChanged;
        bool IsEyeTrackerConnected { get; }
    }
}
