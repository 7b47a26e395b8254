/*
 * Named integer durations for keyboard animations and for the window and animation of cancelling.
 */
namespace Tobii.GazeSelection.Keyboard.Animation
{
    public static class AnimationParameters
    {
        public const int TimeWindowForCanceling = 250;

        public const int AnimationLength = 700;
        public const int CancellationAnimationLength = 250;
    }
}
