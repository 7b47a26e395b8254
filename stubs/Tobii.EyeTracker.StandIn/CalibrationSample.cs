// Stands in for the eye tracker's calibration: one sample taken while a calibration point was
// shown.
namespace Tobii.EyeTracker.StandIn
{
    internal sealed class CalibrationSample
    {
        public float TrueX, TrueY;
        public float LeftX, LeftY, RightX, RightY;
        public bool IsValid;
    }
}
