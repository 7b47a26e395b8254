/*
 * Holds the left and right eye positions as normalized Point values.
 */
using System.Windows;

namespace Tobii.GazeSelection.Common.EyeTracking
{
    public interface IEyePositionData
    {
        Point LeftEyeNormalized { get; }
        Point RightEyeNormalized { get; }
    }
}
