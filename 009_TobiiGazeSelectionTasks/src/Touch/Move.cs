using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.Touch
{
    /// <summary>
    /// Drags the contact from Start to End in steps of at most StepLength pixels.
    /// </summary>
    public class Move : TouchAction
    {
        public const int StepLength = 20;

        public PixelPoint Start { get; set; }

        public PixelPoint End { get; set; }
    }
}
