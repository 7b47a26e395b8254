// Stands in for the eye tracker: where each eye looks, in the display area from (0, 0) at its
// upper left corner to (1, 1) at its lower right.
namespace Tobii.EyeTracker.StandIn
{
    public sealed class GazeSample
    {
        public GazeSample(double leftX, double leftY, double rightX, double rightY)
        {
            LeftX = leftX;
            LeftY = leftY;
            RightX = rightX;
            RightY = rightY;
        }

        public double LeftX { get; private set; }

        public double LeftY { get; private set; }

        public double RightX { get; private set; }

        public double RightY { get; private set; }
    }
}
