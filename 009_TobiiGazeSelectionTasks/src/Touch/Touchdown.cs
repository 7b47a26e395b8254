using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.Touch
{
    public class Touchdown : TouchAction
    {
        public PixelPoint TargetPoint { get; set; }
    }
}
