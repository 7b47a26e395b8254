// Stands in for Tobii.Gaze.Core (the gaze SDK of the newer trackers): why a tracker call failed.
namespace Tobii.Gaze.Core
{
    public enum EyeTrackerErrorCode
    {
        UnknownOperation,
        UnsupportedOperation
    }
}
