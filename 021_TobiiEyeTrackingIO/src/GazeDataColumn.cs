/*
 * Numbers the columns of a gaze data sample, one member per field.
 */
namespace Tobii.EyeTracking.IO
{
    internal enum GazeDataColumn
    {
        /// <summary>
        /// Later members count up from 1, so LeftValidityId is 7, RightValidityId 13 and
        /// TrigSignalId 14.
        /// </summary>
        TimestampId = 1,
        LeftEyePosition3DId,
        LeftEyePosition3DRelativeId,
        LeftGazePoint3DId,
        LeftGazePoint2DId,
        LeftPupilId,
        LeftValidityId,
        RightEyePosition3DId,
        RightEyePosition3DRelativeId,
        RightGazePoint3DId,
        RightGazePoint2DId,
        RightPupilId,
        RightValidityId,
        TrigSignalId,
    }
}
