using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.Touch
{
    public class LiftUp : TouchAction
    {
        public PixelPoint TargetPoint { get; set; }
    }
}
