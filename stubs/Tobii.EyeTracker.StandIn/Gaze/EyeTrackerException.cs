// Stands in for Tobii.Gaze.Core (the gaze SDK of the newer trackers): a failed tracker call.
using System;

namespace Tobii.Gaze.Core
{
    public class EyeTrackerException : Exception
    {
        public EyeTrackerException(EyeTrackerErrorCode errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public EyeTrackerErrorCode ErrorCode { get; private set; }
    }
}
