// Stands in for Tobii.Gaze.Core (the gaze SDK of the newer trackers): which eyes a sample holds.
namespace Tobii.Gaze.Core
{
    public enum TrackingStatus
    {
        NoEyesTracked,
        BothEyesTracked,
        OnlyLeftEyeTracked,
        OneEyeTrackedProbablyLeft,
        OneEyeTrackedUnknownWhich,
        OneEyeTrackedProbablyRight,
        OnlyRightEyeTracked
    }
}
